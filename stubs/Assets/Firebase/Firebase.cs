// Stand-in for the Firebase Unity SDK (app dependency check and Analytics): the dependencies are
// there (nothing to install off a phone) and each analytics call is printed.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            EngineHost.Print("Firebase: dependencies available");
            // Always Available in this stub, unlike the Firebase SDK, which checks the device's
            // Google Play services, so FixDependenciesAsync also completes at once.
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(CheckDependencies());
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static string EventLogin { get { return "login"; } }
        public static string UserPropertySignUpMethod { get { return "sign_up_method"; } }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            EngineHost.Print("Firebase Analytics: collection enabled " + enabled);
        }

        public static void SetUserProperty(string name, string property)
        {
            EngineHost.Print("Firebase Analytics: user property " + name + " = " + property);
        }

        public static void SetUserId(string userId)
        {
            EngineHost.Print("Firebase Analytics: user id " + userId);
        }

        public static void LogEvent(string name)
        {
            EngineHost.Print("Firebase Analytics: event " + name);
        }
    }
}
