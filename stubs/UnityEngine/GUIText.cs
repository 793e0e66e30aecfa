// Stand-in for the Unity engine: a text label, shown on the screen dump while enabled.
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        private readonly Material m_material = new Material();

        public string text { get; set; }

        public Material material
        {
            get { return m_material; }
        }

        internal override string ScreenText
        {
            get { return enabled ? text ?? string.Empty : null; }
        }
    }
}
