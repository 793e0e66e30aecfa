// Stand-in for the Unity engine: the area a GameObject is touched in.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
