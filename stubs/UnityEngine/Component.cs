// Stand-in for the Unity engine: a part attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        // Lifecycle state kept by Runtime: Awake has run, Start has run, OnEnable is in force,
        // Destroy is under way.
        internal bool m_awake;
        internal bool m_started;
        internal bool m_on;
        internal bool m_dying;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        // A component shares its GameObject's name.
        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        // The text this component shows on screen, for Runtime.DumpScreen; null when it shows none.
        internal virtual string ScreenText
        {
            get { return null; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }
    }
}
