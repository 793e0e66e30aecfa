// Stand-in for the Unity engine: an object in the scene, holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        // A prefab registered as a resource: outside the scene, so never woken or updated.
        internal bool m_asset;
        internal bool m_keepOnLoad;
        // Set while Destroy runs OnDisable on the object, before it is gone.
        private bool m_dying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            Attach(m_transform);
            Runtime.Add(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return ActiveInTree && !IsAsset; }
        }

        // Active with all its parents, whether or not it is in the scene.
        internal bool ActiveInTree
        {
            get
            {
                Transform parent = m_transform.parent;
                return m_activeSelf && !m_dying && !m_destroyed && (parent == null || parent.gameObject.ActiveInTree);
            }
        }

        internal bool IsAsset
        {
            get
            {
                Transform parent = m_transform.parent;
                return m_asset || (parent != null && parent.gameObject.IsAsset);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf != value)
            {
                m_activeSelf = value;
                Refresh();
            }
        }

        // Unity wakes a component added to an inactive object only when the object is activated.
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            Runtime.Refresh(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        // Depth first, this object first; inactive objects are skipped, as in Unity.
        public T GetComponentInChildren<T>()
        {
            if (!ActiveInTree)
            {
                return default(T);
            }
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in m_transform.m_children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal void Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        // Brings every component below this object in line with its active state: Awake on first
        // activation, OnEnable/OnDisable on changes, coroutines stopped when inactive.
        internal void Refresh()
        {
            foreach (Component component in m_components.ToArray())
            {
                Runtime.Refresh(component);
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.gameObject.Refresh();
            }
        }

        // OnDisable across the whole tree first, then OnDestroy, as Unity does.
        internal void DestroyTree()
        {
            m_dying = true;
            Refresh();
            Transform parent = m_transform.parent;
            Forget();
            if (parent != null)
            {
                parent.m_children.RemoveAll(child => ReferenceEquals(child, m_transform));
            }
        }

        private void Forget()
        {
            foreach (Component component in m_components.ToArray())
            {
                Runtime.Destroyed(component);
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.gameObject.Forget();
            }
            Runtime.Remove(this);
            m_destroyed = true;
        }

        internal void DestroyComponent(Component component)
        {
            if (component is Transform)
            {
                Debug.LogError("Destroying the Transform of " + name + " is not allowed.");
                return;
            }
            component.m_dying = true;
            Runtime.Refresh(component);
            Runtime.Destroyed(component);
            m_components.RemoveAll(c => ReferenceEquals(c, component));
        }
    }
}
