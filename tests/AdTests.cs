/*
 * Checks AdManager's ad calls by counting lines in the console log that GameTest captures, with no
 * real ad network behind them. MoPub interstitials switch between units and wait for a ready ad,
 * the AdMob banner and Chartboost show and hide, and an Upsight placement name reaches its
 * request. Setting PreferenceManager.AdsRemoved is expected to stop banner, Chartboost and MoPub
 * shows.
 */
using Xunit;
using States = MoPubAndroidManager.INTERSTITIAL_STATES;

public class AdTests : GameTest
{
    [Fact]
    public void MopubRotationByPlayCount()
    {
        AdManager.RequestMopub();
        // On the fresh install the first request is expected to log no interstitial request, and
        // only the second asks for the all-interstitial unit.
        Assert.Equal(0, Logged("MoPub interstitial requested"));
        AdManager.RequestMopub();
        Assert.Equal(1, Logged("requested: " + AdManager.MP_AllInterstitial));
        // One frame turns the pending interstitial READY. The next test shows that a show without
        // this frame logs nothing.
        UnityEngine.Engine.Frame();
        Assert.Equal(States.READY, MoPubAndroidManager.INTERSTITIAL_AD_STATE);
        AdManager.ShowMopub();
        Assert.Equal(1, Logged("MoPub interstitial shown"));
        AdManager.RequestMopub();
        // After an interstitial has been shown, the next request is expected to switch to the
        // video unit.
        Assert.Equal(1, Logged("requested: " + AdManager.MP_VIDEO));
    }

    [Fact]
    public void MopubWaitsForAPendingAdAndNothingWhenAdsRemoved()
    {
        PreferenceManager.NumberOfTimesGameIsPlayed = 1;
        AdManager.RequestMopub();
        AdManager.ShowMopub();
        AdManager.RequestMopub();
        // The ad from the first request is still pending, so the second request is expected not to
        // request again and the show between them shows nothing.
        Assert.Equal(1, Logged("MoPub interstitial requested"));
        Assert.Equal(0, Logged("MoPub interstitial shown"));

        PreferenceManager.AdsRemoved = true;
        UnityEngine.Engine.Frame();
        AdManager.RequestMopub();
        AdManager.ShowMopub();
        // The play count goes from 1 to 3 across these calls, so counting goes on with ads removed
        // even though nothing is shown.
        Assert.Equal(3, PreferenceManager.NumberOfTimesGameIsPlayed);
        Assert.Equal(0, Logged("MoPub interstitial shown"));
    }

    [Fact]
    public void BannerLoadedShownAndHidden()
    {
        AdManager.loadBanner();
        Assert.Equal(1, Logged("AdMob banner shown"));
        AdManager.hideAdmob();
        Assert.Equal(1, Logged("AdMob banner hidden"));
    }

    [Fact]
    public void ChartboostCachedAndShownAtMissionStart()
    {
        AdManager.cacheChartBoost();
        Assert.Equal(1, Logged("Chartboost interstitial cached"));
        StartMission(1);
        Assert.Equal(1, Logged("Chartboost interstitial shown"));
    }

    [Fact]
    public void NoBannerOrChartboostWhenAdsRemoved()
    {
        PreferenceManager.AdsRemoved = true;
        AdManager.loadBanner();
        AdManager.showAdmob();
        AdManager.cacheChartBoost();
        AdManager.showChartBoost();
        // Logged matches substrings, so these prefixes catch every banner or Chartboost line of
        // any kind.
        Assert.Equal(0, Logged("AdMob banner"));
        Assert.Equal(0, Logged("Chartboost"));
    }

    [Fact]
    public void UpsightPlacementPassedOn()
    {
        // Opening the menu also logs its own main_menu request, so only the exact store_open
        // string is counted.
        OpenMenu();
        AdManager.ShowPHContent(AdManager.PH_STOREOPEN);
        Assert.Equal(1, Logged("Upsight content request: store_open"));
    }
}
