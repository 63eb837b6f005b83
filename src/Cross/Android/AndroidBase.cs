/*
 * Base for Android bridges built on a generic singleton: each subclass names a Java class, and the
 * static helpers call instance or static Java methods on it through Unity's JNI wrappers. The Java
 * object and class are created lazily on first use and cached on the singleton instance. Every
 * call wrapper swallows exceptions, so a failed or absent bridge does nothing or returns
 * default(U).
 */
using UnityEngine;

namespace Cross.Android
{
    public abstract class AndroidBase<T> : Singleton<T>
        where T : AndroidBase<T>
    {
        protected const string Split = "_";

        private AndroidJavaObject ajo;
        private AndroidJavaClass ajc;

        protected abstract string ClassName { get; }

        private static AndroidJavaObject AJO
        {
            get
            {
                if (Instance == null) return null;
                return Instance.ajo;
            }
        }
        protected static bool ExistAndroidJavaObject
        {
            get
            {
                if (Instance == null) return false;
                if (Instance.ajo == null)
                {
                    // If construction throws, the field stays null and the next check tries again.
                    try { Instance.ajo = new AndroidJavaObject(Instance.ClassName); }
                    catch { return false; }
                }
                return !(Instance.ajo == null);
            }
        }
        /// <summary>
        /// AndroidJavaClass derives from AndroidJavaObject, so the cached class can be returned
        /// under that type and still serve CallStatic.
        /// </summary>
        private static AndroidJavaObject AJC
        {
            get
            {
                if (Instance == null) return null;
                return Instance.ajc;
            }
        }
        protected static bool ExistAndroidJavaClass
        {
            get
            {
                if (Instance == null) return false;
                if (Instance.ajc == null)
                {
                    try { Instance.ajc = new AndroidJavaClass(Instance.ClassName); }
                    catch { return false; }
                }
                return !(Instance.ajc == null);
            }
        }

        protected static void Call(string methodName, params object[] args)
        {
            if (!ExistAndroidJavaObject) return;
            try { AJO.Call(methodName, args); }
            catch { }
        }

        protected static U Call<U>(string methodName, params object[] args)
        {
            // Example: Call<int> returns 0, and Call<string> returns null, both when there is no
            // singleton and when the Java call throws.
            if (!ExistAndroidJavaObject) return default(U);
            U result;
            try { result = AJO.Call<U>(methodName, args); }
            catch { result = default(U); }
            return result;
        }

        protected static void CallStatic(string methodName, params object[] args)
        {
            if (!ExistAndroidJavaClass) return;
            try { AJC.CallStatic(methodName, args); }
            catch { }
        }

        protected static U CallStatic<U>(string methodName, params object[] args)
        {
            if (!ExistAndroidJavaClass) return default(U);
            U result;
            try { result = AJC.CallStatic<U>(methodName, args); }
            catch { result = default(U); }
            return result;
        }

        /// <summary>
        /// Always false as written.
        /// </summary>
        protected static bool Skip { get { return false; } }
    }
}
