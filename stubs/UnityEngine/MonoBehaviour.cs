// Stand-in for the Unity engine: the base of game scripts. Runtime calls their Awake, OnEnable,
// Start, Update, OnDisable and OnDestroy by name, and runs their coroutines and invokes.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine, null);
        }

        // Only a coroutine started by name can be stopped by name, as in Unity.
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = Runtime.FindMethod(GetType(), methodName, 1) ?? Runtime.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] arguments = method.GetParameters().Length == 1 ? new[] { value } : null;
            return Runtime.StartCoroutine(this, (IEnumerator)method.Invoke(this, arguments), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Runtime.StopCoroutines(c => ReferenceEquals(c.Owner, this) && c.MethodName == methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Runtime.StopCoroutines(c => ReferenceEquals(c.Owner, this) && ReferenceEquals(c.Routine, routine));
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.Invoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            Runtime.CancelInvoke(this, methodName);
        }
    }
}
