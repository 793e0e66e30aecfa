// Stand-in for the Unity engine: the engine's own loop and registries, and the controls that the
// host program and tests drive it with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Runtime
    {
        // Every GameObject not yet destroyed, registered prefabs included, in creation order.
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour Owner, string Method, double Due, int Frame)> s_invokes = new List<(MonoBehaviour, string, double, int)>();
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Frames run since Reset.
        internal static int Frame { get; private set; }

        // Drops every object, scene, resource, coroutine, invoke and pref, and sets the clock to 0.
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component component in go.m_components)
                {
                    component.m_destroyed = true;
                }
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_scenes.Clear();
            s_resources.Clear();
            PlayerPrefs.s_values.Clear();
            Frame = 0;
            Time.s_now = 0;
        }

        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        // A GameObject (or a component's GameObject) registered here is a prefab: outside the
        // scene, never woken or updated, and kept across scene loads. Register a prefab before
        // adding its components, so that they are not woken either.
        public static void RegisterResource(string path, Object asset)
        {
            s_resources[path] = asset;
            GameObject go = asset is Component ? ((Component)asset).gameObject : asset as GameObject;
            if (!ReferenceEquals(go, null))
            {
                go.m_asset = true;
                go.Refresh();
            }
        }

        // Destroys the objects of the current scene, except those kept by DontDestroyOnLoad, and
        // builds the named scene.
        public static void LoadScene(string name)
        {
            Action build;
            if (!s_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.parent == null && !go.m_keepOnLoad && !go.m_asset)
                {
                    go.DestroyTree();
                }
            }
            build();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        // Runs frames until the clock has advanced by at least that many seconds.
        public static void RunFor(float seconds)
        {
            double end = Time.s_now + seconds;
            while (Time.s_now < end - 1e-6)
            {
                RunFrame();
            }
        }

        // An active GameObject with that name, or null.
        public static GameObject Find(string name)
        {
            return s_objects.FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        // The active objects, one line each, indented under their parents, with the text each shows.
        public static string DumpScreen()
        {
            var screen = new StringBuilder();
            foreach (GameObject go in s_objects)
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                {
                    Dump(go, 0, screen);
                }
            }
            return screen.ToString();
        }

        private static void Dump(GameObject go, int depth, StringBuilder screen)
        {
            screen.Append(' ', depth * 2).Append(go.name);
            foreach (Component component in go.m_components)
            {
                string text = component.ScreenText;
                if (text != null)
                {
                    screen.Append("  \"").Append(text.Replace("\n", "\\n")).Append('"');
                }
            }
            screen.AppendLine();
            foreach (Transform child in go.transform.m_children)
            {
                if (child.gameObject.activeSelf)
                {
                    Dump(child.gameObject, depth + 1, screen);
                }
            }
        }

        // One frame: the clock steps, then Start for new behaviours, Update, due invokes and coroutines.
        private static void RunFrame()
        {
            Frame++;
            Time.s_now = Frame * Time.Step;

            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    behaviours.AddRange(go.m_components.OfType<MonoBehaviour>());
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_on && !behaviour.m_started)
                {
                    behaviour.m_started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_on && behaviour.m_started)
                {
                    Send(behaviour, "Update");
                }
            }

            var due = s_invokes.Where(i => i.Frame < Frame && i.Due <= Time.s_now + 1e-6).OrderBy(i => i.Due).ToList();
            foreach (var invoke in due)
            {
                if (s_invokes.Remove(invoke))
                {
                    Call(invoke.Owner, invoke.Method);
                }
            }

            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                coroutine.Step();
            }
            s_coroutines.RemoveAll(c => c.Done);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_objects.ToArray();
        }

        internal static void Add(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static void Remove(GameObject go)
        {
            s_objects.RemoveAll(o => ReferenceEquals(o, go));
        }

        // Brings a component in line with its GameObject: Awake on first activation, then
        // OnEnable or OnDisable when its active-and-enabled state changes. Coroutines stop when
        // the object goes inactive.
        internal static void Refresh(Component component)
        {
            if (component.m_destroyed)
            {
                return;
            }
            GameObject go = component.m_gameObject;
            if (!component.m_awake && !component.m_dying && go.activeInHierarchy)
            {
                component.m_awake = true;
                Send(component, "Awake");
            }
            var behaviour = component as Behaviour;
            bool on = component.m_awake && !component.m_dying && go.activeInHierarchy && (behaviour is null || behaviour.m_enabled);
            if (on != component.m_on)
            {
                component.m_on = on;
                Send(component, on ? "OnEnable" : "OnDisable");
            }
            if (component.m_dying || !go.activeInHierarchy)
            {
                StopCoroutines(c => ReferenceEquals(c.Owner, component));
            }
        }

        // Runs OnDestroy for a component that was woken and drops its coroutines and invokes.
        internal static void Destroyed(Component component)
        {
            if (component.m_awake)
            {
                Send(component, "OnDestroy");
            }
            StopCoroutines(c => ReferenceEquals(c.Owner, component));
            s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, component));
            component.m_destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            // It runs at once up to its first wait, as in Unity.
            var coroutine = new Coroutine(owner, routine, methodName);
            s_coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine coroutine in s_coroutines)
            {
                if (match(coroutine))
                {
                    coroutine.Done = true;
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            s_invokes.Add((owner, method, Time.s_now + time, Frame));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && i.Method == method);
        }

        private static void Send(Component component, string message)
        {
            if (component is MonoBehaviour)
            {
                MethodInfo method = FindMethod(component.GetType(), message, 0);
                if (method != null)
                {
                    Call(component, method);
                }
            }
        }

        private static void Call(MonoBehaviour owner, string methodName)
        {
            MethodInfo method = FindMethod(owner.GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Call(owner, method);
        }

        // Like Unity, an exception in a script is logged and the loop goes on.
        private static void Call(Component component, MethodInfo method)
        {
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // A method of a script class or its script bases, public or not, with that many parameters.
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            MethodInfo found;
            if (s_methods.TryGetValue((type, name, parameters), out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            s_methods[(type, name, parameters)] = found;
            return found;
        }
    }
}
