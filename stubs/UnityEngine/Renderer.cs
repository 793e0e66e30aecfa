// Stand-in for the Unity engine: draws its GameObject with a material.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private readonly Material m_material = new Material();

        public Material material
        {
            get { return m_material; }
        }
    }
}
