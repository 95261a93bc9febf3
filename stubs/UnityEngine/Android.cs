// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject). No device is here: a call
// answers from `settings` (method name to value), e.g. "UnityGetObbPath" to the OBB folder.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public static readonly Dictionary<string, object> settings = new Dictionary<string, object>();

        public T Call<T>(string methodName, params object[] args)
        {
            object value;
            return settings.TryGetValue(methodName, out value) ? (T)value : default(T);
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
        {
            return new T();
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass()
        {
        }

        public AndroidJavaClass(string className)
        {
        }
    }
}
