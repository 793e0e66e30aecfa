// Stand-in for the Unity engine: a mesh, of which only texture coordinates are kept.
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector2[] m_uv = new Vector2[0];

        // Read and written as copies, as in Unity.
        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = (Vector2[])value.Clone(); }
        }
    }
}
