// Stand-in for Unity's Android device bridge (AndroidJavaObject/AndroidJavaClass). It answers only the
// Java classes the game names: android.os.Environment (external storage under the data folder), the
// install-referrer receiver, the local-notification plugin and the runtime-permissions plugin, whose
// answers come back through SendMessage on the named GameObject the next frame. Any other class throws.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        readonly object[] ctorArgs;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (!AndroidDevice.Knows(className)) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            this.className = className;
            ctorArgs = args ?? new object[0];
        }

        public void Call(string methodName, params object[] args) { AndroidDevice.Call(className, ctorArgs, methodName, args ?? new object[0]); }
        public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevice.Call(className, ctorArgs, methodName, args ?? new object[0]); }
        /// <summary>
        /// CallStatic here goes through the same lookup by class and method name as Call, whereas
        /// Unity's CallStatic invokes a static Java method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Call<T>(methodName, args); }
        /// <summary>
        /// The body is empty in this stub, whereas in Unity Dispose releases the underlying Java
        /// object reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    static class AndroidDevice
    {
        const string Environment = "android.os.Environment", File = "java.io.File",
            Referrer = "com.obveza.referrer.ReferrerReceiver", Notification = "com.obveza.notification.Notification",
            Permissions = "com.obveza.runtimepermissions.RuntimePermissions";

        internal static bool Knows(string className)
        {
            return className == Environment || className == File || className == Referrer || className == Notification || className == Permissions;
        }

        internal static object Call(string className, object[] self, string method, object[] a)
        {
            switch (className + "." + method)
            {
                case Environment + ".getExternalStorageDirectory":
                    return new AndroidJavaObject(File, Path.Combine(Application.persistentDataPath, "sdcard"));
                case File + ".getPath":
                case File + ".getAbsolutePath":
                    return self[0];
                case Referrer + ".getReferrerType":
                    return EngineHost.Referrer;
                case Referrer + ".removeReferrerType":
                    EngineHost.Referrer = null;
                    return null;
                case Notification + ".setNotificationSchedule":
                    EngineHost.Notifications.RemoveAll(n => n.id == (int)a[0]);
                    AndroidNotification note = new AndroidNotification
                    {
                        id = (int)a[0], ticker = (string)a[1], title = (string)a[2], text = (string)a[3], when = (long)a[4], time = (long)a[5],
                    };
                    EngineHost.Notifications.Add(note);
                    EngineHost.Print("Notification scheduled " + note);
                    return null;
                case Notification + ".cancelNotificationSchedule":
                    Cancel(n => n.id == (int)a[0]);
                    return null;
                case Notification + ".cancelNotification":
                    Cancel(n => n.id == (int)a[0] && n.when <= NowMillis());
                    return null;
                case Notification + ".cancelNotificationAll":
                    Cancel(n => n.when <= NowMillis());
                    return null;
                case Permissions + ".requestPermissions":
                    RequestPermissions((bool)a[0], (string)a[1], (string)a[2], (string)a[3], (string)a[4], (string[])a[5]);
                    return null;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + method);
        }

        /// <summary>cancelNotificationAll and cancelNotification clear what was already shown; a
        /// scheduled one goes only with cancelNotificationSchedule.</summary>
        static long NowMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        static void Cancel(Predicate<AndroidNotification> match)
        {
            foreach (AndroidNotification note in EngineHost.Notifications.FindAll(match)) EngineHost.Print("Notification cancelled " + note);
            EngineHost.Notifications.RemoveAll(match);
        }

        /// <summary>Answers "permission,0" for a granted one and "permission,-1" for one the host denies.</summary>
        static void RequestPermissions(bool useDialog, string objectName, string title, string message, string button, string[] permissions)
        {
            if (useDialog) EngineHost.Print("Permission dialog: " + title + " / " + message + " [" + button + "]");
            EngineHost.Later(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target == null) { EngineHost.Print("UnitySendMessage: no object " + objectName); return; }
                if (permissions == null || permissions.Length == 0) { target.SendMessage("OnNoPermissionsRoot"); return; }
                if (Array.TrueForAll(permissions, p => EngineHost.GrantedPermissions.Contains(p))) { target.SendMessage("OnAlreadyPermissionsRoot"); return; }
                List<string> results = new List<string>();
                foreach (string p in permissions)
                {
                    bool granted = !EngineHost.DeniedPermissions.Contains(p);
                    if (granted && !EngineHost.GrantedPermissions.Contains(p)) EngineHost.GrantedPermissions.Add(p);
                    results.Add(p + "," + (granted ? 0 : -1));
                }
                target.SendMessage("OnRequestPermissionsResultRoot", string.Join(";", results));
            });
        }
    }
}
