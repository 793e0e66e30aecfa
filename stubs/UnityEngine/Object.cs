// Stand-in for the Unity engine: the base of engine objects. A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_name;
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static Object Instantiate(Object original)
        {
            return Copy(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // The rotation argument is ignored in this stub, so the copy keeps its source's
            // rotation, unlike Unity, which gives the new object the rotation passed in.
            return Copy(original, position);
        }

        // Destroys at once rather than at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject)
            {
                ((GameObject)obj).DestroyTree();
            }
            else if (obj is Component)
            {
                ((Component)obj).gameObject.DestroyComponent((Component)obj);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (!go)
            {
                return;
            }
            Transform root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.m_keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // The first match on an active object, in creation order.
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Runtime.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (Component component in go.m_components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        return component;
                    }
                }
            }
            return null;
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_destroyed;
        }

        // Copies a GameObject, or a component's GameObject, with its children and components, then
        // wakes the copies. Fields are copied as Unity serializes them (see CopyField).
        private static Object Copy(Object original, Vector3? position)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (ReferenceEquals(source, null))
            {
                return (Object)original.MemberwiseClone();
            }

            var copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position ?? source.transform.position;
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, copies);
                }
            }
            copy.Refresh();
            return copies[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.m_activeSelf = source.activeSelf;
            copy.transform.Reparent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.m_components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(componentCopy);
                copies[component] = componentCopy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                CopyTree(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> copies)
        {
            if (from is Behaviour)
            {
                ((Behaviour)to).m_enabled = ((Behaviour)from).m_enabled;
            }
            for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (CopyField(field))
                    {
                        field.SetValue(to, Repoint(field.GetValue(from), copies));
                    }
                }
            }
        }

        // Like Unity's serializer: public fields of game classes, every field of these stand-ins,
        // never readonly fields or delegates (event handlers stay with the original).
        private static bool CopyField(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            // A private field of a game class is never copied in this stub, even with
            // SerializeField, unlike Unity, which copies private fields marked SerializeField to
            // the clone.
            return field.IsPublic || field.DeclaringType.Assembly == typeof(Object).Assembly;
        }

        // References into the copied hierarchy point at the copies; arrays and lists are copied
        // so that the copy never shares them with the original.
        private static object Repoint(object value, Dictionary<Object, Object> copies)
        {
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object copy;
                return copies.TryGetValue(obj, out copy) ? copy : obj;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                array = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Repoint(array.GetValue(i), copies), i);
                }
                return array;
            }
            if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    list.Add(Repoint(item, copies));
                }
                return list;
            }
            // Any other reference, such as an instance of a plain Serializable class, is shared
            // between original and copy in this stub, unlike Unity, which serializes such a field
            // by value so the clone gets its own instance.
            return value;
        }
    }
}
