// Stand-in for the AdMob plug-in (GoogleMobileAds.Api), the part that src/GoogleMobileAds does not
// hold: not the ad network, only the members App.AdsManager calls. A load succeeds unless a test's
// own call has set noFill; a banner raises OnAdLoaded in the frame's render step, as the plug-in
// raises its events later on the main thread. Showing a full-screen ad prints a line and uses it up.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>Set only by a test's own call: then no AdMob ad loads.</summary>
        public static bool noFill;

        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class CustomNativeTemplateAd { }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        bool visible;
        bool destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            UnityEngine.Events.UnityAction raise = null;
            raise = () =>
            {
                Application.onBeforeRender -= raise;
                if (MobileAds.noFill)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    return;
                }
                Debug.Log("AdMob: banner loaded");
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            };
            Application.onBeforeRender += raise;
        }

        public void Show()
        {
            if (destroyed) return;
            if (!visible) Debug.Log("AdMob: banner shown");
            visible = true;
        }

        public void Hide()
        {
            if (visible) Debug.Log("AdMob: banner hidden");
            visible = false;
        }

        public void Destroy() { visible = false; destroyed = true; }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;

        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = !MobileAds.noFill; }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob: interstitial shown");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        public static RewardBasedVideoAd Instance { get { return instance; } }

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId) { loaded = !MobileAds.noFill; }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob: rewarded video shown");
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
