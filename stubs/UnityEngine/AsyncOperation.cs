// Stand-in for the Unity engine: a background operation. Scene loads finish at once, so it is always done.
namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone
        {
            get { return true; }
        }
    }
}
