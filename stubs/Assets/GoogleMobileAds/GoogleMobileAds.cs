// Stand-in for the Google Mobile Ads (AdMob) Unity SDK: interstitial and rewarded ads that load,
// open, pay their reward and close on the next frames (as the SDK's main-thread callbacks), raising
// the SDK's events, and print what they were asked. Loading fails while the device has no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Ads load, open and close through callbacks that AdCallbacks runs on later frames, so LoadAd,
    /// Show and their event handlers never run within one call.
    /// </summary>
    public class AdRequest
    {
        public readonly List<string> TestDevices;

        AdRequest(List<string> testDevices) { TestDevices = testDevices; }

        public class Builder
        {
            readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }

            public AdRequest Build() { return new AdRequest(new List<string>(testDevices)); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>An ad of one unit: LoadAd, then Show once it has loaded. A rewarded ad is spent by its
    /// showing; a loaded interstitial stays ready.</summary>
    public abstract class AdBase
    {
        readonly string name;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        protected AdBase(string kind, string adUnitId) { name = "AdMob " + kind + " " + adUnitId; }

        public void LoadAd(AdRequest request)
        {
            EngineHost.Print(name + ": load (test devices: " + string.Join(",", request.TestDevices) + ")");
            AdCallbacks.Next(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Network Error" });
                    return;
                }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Destroy()
        {
            loaded = false;
            EngineHost.Print(name + ": destroyed");
        }

        public void Show()
        {
            if (!loaded)
            {
                EngineHost.Print(name + ": show ignored, no ad loaded");
                return;
            }
            // In this stub an interstitial stays loaded after it is shown, unlike the SDK, where
            // an interstitial ad object can be shown only once.
            loaded = this is InterstitialAd;
            EngineHost.Print(name + ": show");
            AdCallbacks.Next(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                AdCallbacks.Next(() =>
                {
                    Played();
                    EngineHost.Print(name + ": closed");
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }

        protected virtual void Played() { }
    }

    public class InterstitialAd : AdBase
    {
#pragma warning disable 67 // raised only when the user taps the ad, which the stand-in never does
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 67

        public InterstitialAd(string adUnitId) : base("interstitial", adUnitId) { }
    }

    public class RewardedAd : AdBase
    {
        public event EventHandler<Reward> OnUserEarnedReward;

        public RewardedAd(string adUnitId) : base("rewarded", adUnitId) { }

        protected override void Played()
        {
            EngineHost.Print("AdMob rewarded: video played to the end, reward earned");
            // This stub always reports type "Reward" and amount 1, while the SDK reports the type
            // and amount set for the ad unit.
            OnUserEarnedReward?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
        }
    }

    /// <summary>Raises queued callbacks on the frame after they were queued.</summary>
    class AdCallbacks : MonoBehaviour
    {
        static AdCallbacks runner;
        readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        public static void Next(Action callback)
        {
            if (runner == null)
            {
                var go = new GameObject("AdMob Callbacks");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AdCallbacks>();
            }
            runner.queue.Add(new KeyValuePair<int, Action>(Time.frameCount, callback));
        }

        void Update()
        {
            var due = queue.FindAll(c => c.Key < Time.frameCount);
            queue.RemoveAll(c => c.Key < Time.frameCount);
            foreach (var c in due) c.Value();
        }
    }
}
