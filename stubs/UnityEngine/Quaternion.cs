// Stand-in for the Unity engine: a rotation. Nothing is drawn, so only the no-rotation value exists.
namespace UnityEngine
{
    public struct Quaternion
    {
        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }
    }
}
