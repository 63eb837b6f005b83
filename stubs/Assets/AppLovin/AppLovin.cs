// Stand-in for the AppLovin SDK's Unity plugin: one interstitial, preloaded on request (ready from
// the next frame while the device has network) and shown on request, staying ready after it is shown;
// every call is printed.
using UnityEngine;

public static class AppLovin
{
    static bool initialized;
    static int readyFrame = -1;

    public static void InitializeSdk()
    {
        initialized = true;
        EngineHost.Print("AppLovin: initialize SDK");
    }

    public static void PreloadInterstitial()
    {
        EngineHost.Print("AppLovin: preload interstitial");
        readyFrame = initialized && Application.internetReachability != NetworkReachability.NotReachable
            ? Time.frameCount + 1 : -1;
    }

    public static bool HasPreloadedInterstitial()
    {
        return readyFrame >= 0 && Time.frameCount >= readyFrame;
    }

    public static void ShowInterstitial()
    {
        if (!HasPreloadedInterstitial())
        {
            EngineHost.Print("AppLovin: show ignored, no interstitial preloaded");
            return;
        }
        EngineHost.Print("AppLovin: show interstitial");
    }
}
