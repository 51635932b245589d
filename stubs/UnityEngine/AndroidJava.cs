// Stand-in for the engine's Java bridge (UnityEngine.AndroidJavaClass / AndroidJavaObject). There
// is no Java side here: each call is logged with its class, member and arguments, and there is no
// Java reference to release.
namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        protected string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public T GetStatic<T>(string field)
        {
            Debug.Log("java " + className + "." + field);
            return (T)(object)new AndroidJavaObject(className + "." + field);
        }

        public void CallStatic(string method, params object[] args)
        {
            Debug.Log("java " + className + "." + method + "(" + string.Join(", ", args) + ")");
        }

        public void Dispose() { }

        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
