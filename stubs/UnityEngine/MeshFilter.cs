// Stand-in for the Unity engine: holds the mesh a GameObject is drawn with.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
