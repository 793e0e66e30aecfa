// Stand-in for the Unity engine: a GameObject's place in the hierarchy. Positions ignore rotation
// and parent scale, since nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set
            {
                Vector3 origin = m_parent == null ? Vector3.zero : m_parent.position;
                localPosition = new Vector3(value.x - origin.x, value.y - origin.y, value.z - origin.z);
            }
        }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                // Keeps localPosition, so the world position follows the new parent; Unity's
                // parent setter keeps the world position instead.
                Reparent(value);
                gameObject.Refresh();
            }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        // A direct child by name, active or not.
        public Transform FindChild(string name)
        {
            // Compares whole names only; Unity's FindChild also takes a slash-separated path.
            foreach (Transform child in m_children)
            {
                if (child.name == name)
                {
                    return child;
                }
            }
            return null;
        }

        internal void Reparent(Transform newParent)
        {
            if (m_parent != null)
            {
                m_parent.m_children.RemoveAll(child => ReferenceEquals(child, this));
            }
            m_parent = newParent;
            if (newParent != null)
            {
                newParent.m_children.Add(this);
            }
        }
    }
}
