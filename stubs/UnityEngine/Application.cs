// Stand-in for the Unity engine: the running application, a desktop player without a web page.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        // There is no page to run script in.
        public static void ExternalEval(string script)
        {
        }

        // Loads at once: see Runtime.LoadScene.
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            Runtime.LoadScene(levelName);
            return new AsyncOperation();
        }
    }
}
