// Stand-in for the Unity engine: a material's colour and texture.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }
    }
}
