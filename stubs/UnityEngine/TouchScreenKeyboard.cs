// Stand-in for the Unity engine: the on-screen keyboard, which a console never shows.
namespace UnityEngine
{
    public static class TouchScreenKeyboard
    {
        public static bool visible
        {
            get { return false; }
        }
    }
}
