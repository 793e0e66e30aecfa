// Stand-in for the Unity engine: the platforms a game can run on.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer,
        OSXPlayer,
        LinuxPlayer,
        WebGLPlayer
    }
}
