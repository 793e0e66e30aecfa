// Stand-in for the Unity engine: a blank texture that only knows its size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }
}
