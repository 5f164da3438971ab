// Stand-in for Unity's engine: the Java bridge (see Object.cs). The only Java object reached is UnityPlayer.currentActivity;
// every call on it goes to the stand-in phone, UnityEngine.StandIn.AndroidDevice.
using System;
using System.Globalization;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal bool activity;

        internal AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) { Send(methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return Convert<T>(Send(methodName, args)); }

        public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Send(methodName, args)); }

        /// <summary>UnityPlayer's static field currentActivity; any other field is null.</summary>
        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject { activity = true };
            return default(T);
        }

        public void Dispose() { }

        object Send(string methodName, object[] args)
        {
            if (activity) return AndroidDevice.Call(methodName, args);
            Debug.LogWarning("AndroidJavaObject: no Java method " + methodName);
            return null;
        }

        static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T t) return t;
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
