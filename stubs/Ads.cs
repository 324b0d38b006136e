// Stand-ins for the ad and analytics services (Google Mobile Ads, Chartboost, MoPub, Upsight,
// GameAnalytics): NOT the real SDKs. They show nothing and log what they are asked.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public enum AdSize { Banner }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

#pragma warning disable 67 // events that only a real ad would raise
    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }

        /// <summary>
        /// Raises OnAdLoaded at once, inside this call, and never OnAdFailedToLoad; the real SDK
        /// loads over the network and raises one of them later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("AdMob banner loaded: " + adUnitId);
            if (OnAdLoaded != null)
                OnAdLoaded(this, EventArgs.Empty);
        }

        public void Show() { Debug.Log("AdMob banner shown"); }
        public void Hide() { Debug.Log("AdMob banner hidden"); }
    }
#pragma warning restore 67

    public class InterstitialAd
    {
    }
}

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
        public override string ToString() { return "Default"; }
    }

    public static class Chartboost
    {
        public static void cacheInterstitial(CBLocation location) { Debug.Log("Chartboost interstitial cached at " + location); }
        public static void showInterstitial(CBLocation location) { Debug.Log("Chartboost interstitial shown at " + location); }
    }
}

public static class MoPubAndroid
{
    // The SDK answers in a later frame, as its callback does.
    public static void requestInterstitalAd(string adUnitId)
    {
        Debug.Log("MoPub interstitial requested: " + adUnitId);
        Engine.StartCoroutine(null, Answer());
    }

    static IEnumerator Answer()
    {
        yield return null;
        MoPubAndroidManager.INTERSTITIAL_AD_STATE = MoPubAndroidManager.INTERSTITIAL_STATES.READY;
    }

    public static void showInterstitalAd() { Debug.Log("MoPub interstitial shown"); }
}

public class MoPubAndroidManager
{
    public enum INTERSTITIAL_STATES { IDLE, REQUESTING, READY, SHOWING }
    public static INTERSTITIAL_STATES INTERSTITIAL_AD_STATE;
}

public class UpsightAdmanager : MonoBehaviour
{
    public void SendContentRequest(string placement) { Debug.Log("Upsight content request: " + placement); }
}

public static class GAManager
{
    public static void LogDesignEvent(string eventName) { Debug.Log("GA design event: " + eventName); }
}
