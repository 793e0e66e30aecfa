// Stand-in for the Unity engine: a blank sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
