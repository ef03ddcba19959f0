// Stand-in for Unity Android bridge (a device: calls are recorded, nothing happens).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---------------- Android ----------------
    // Each call is recorded in `calls` as "<object>.<method>(<arguments>)" or "<class>.<field>". A call or static field
    // of an object type answers a new AndroidJavaObject standing for that Java object; any other
    // type answers its default value.
    public class AndroidJavaObject : IDisposable
    {
        public static List<string> calls = new List<string>();
        readonly string class_name;

        public AndroidJavaObject(string className, params object[] args) { class_name = className; }

        ReturnType answer<ReturnType>(string member, object[] args)
        {
            calls.Add(class_name + "." + member + (args != null ? "(" + string.Join(", ", args) + ")" : ""));
            if (typeof(ReturnType) == typeof(AndroidJavaClass))
                return (ReturnType)(object)new AndroidJavaClass(class_name + "." + member);
            if (typeof(ReturnType) == typeof(AndroidJavaObject))
                return (ReturnType)(object)new AndroidJavaObject(class_name + "." + member);
            return default;
        }

        public void Call(string methodName, params object[] args) { answer<object>(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => answer<ReturnType>(methodName, args);
        public FieldType GetStatic<FieldType>(string fieldName) => answer<FieldType>(fieldName, null);
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

}
