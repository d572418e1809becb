// Stand-in for UnityEngine: AndroidJavaObject and AndroidJavaClass. There is no Android here:
// calls do nothing and answer default values; a static object field is a blank object whose calls do nothing in
// turn, but for UnityPlayer's current activity, whose store bridge answers (see UnityPlayerActivity).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal string className;

        internal AndroidJavaObject()
        {
        }

        public virtual void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                bool isActivity = this.className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity";
                return (T)(object)(isActivity ? new UnityPlayerActivity() : new AndroidJavaObject());
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            this.className = className;
        }
    }
}
