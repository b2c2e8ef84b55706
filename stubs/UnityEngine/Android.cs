// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java here; every call goes to
// AndroidJavaObject.router, which the Android stand-in (stubs/Android) sets. Without a router a call fails as a
// missing Java class would.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>(class name, method or static field name, arguments) → result. Set by the Android stand-in.</summary>
        public static Func<string, string, object[], object> router;
        public string className { get; private set; }

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        object route(string member, object[] args) {
            if (router == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return router(className, member, args ?? new object[0]);
        }
        static T convert<T>(object o) {
            if (o == null) return default(T);
            if (o is T t) return t;
            return (T)Convert.ChangeType(o, typeof(T), CultureInfo.InvariantCulture);
        }

        public void Call(string methodName, params object[] args) { route(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return convert<T>(route(methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { route(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return convert<T>(route(methodName, args)); }

        // UnityPlayer.currentActivity is the activity object (class name "currentActivity"); other fields go to the router
        public T GetStatic<T>(string fieldName) {
            if (router == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("currentActivity");
            return convert<T>(route(fieldName, new object[0]));
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
