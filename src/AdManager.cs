/*
 * Wraps the game's ad calls in static helpers over several ad SDKs: an AdMob bottom banner,
 * Chartboost interstitials, Upsight content placements, and MoPub interstitial or video ads. The
 * wrappers loadBanner and showAdmob, the Chartboost pair and the MoPub methods check
 * PreferenceManager.AdsRemoved first and do nothing once ads are removed. hideAdmob and
 * ShowPHContent do not check that flag. The banner lives in one static BannerView, and its load
 * event shows it straight away. MoPub loads and shows share one state value on MoPubAndroidManager
 * and one play counter, so RequestMopub should run before ShowMopub for the same play.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using ChartboostSDK;


public class AdManager {

    public static bool isRateUsShowing = false;
    public const string TAPJOY_APP_SECRET_KEY = "YOUR_TAPJOY_SECRET_KEY";
    public const string TAPJOY_APP_ID = "YOUR_TAPJOY_APP_ID";
    public const string TAPJOY_RECONNECT_ID = "YOUR_TAPJOY_RECONNECT_ID";
    public static bool TAPJOY_INIT;
    public const string FB_LIKE = "https://www.facebook.com";


    public const string CB_APPID = "YOUR_CHARTBOOST_APP_ID";
    public const string CB_APPSIGNATURE = "YOUR_CHARTBOOST_APP_SIGNATURE";

    public const string HeyzapSDK_PublisherID = "YOUR_HEYZAP_PUBLISHER_ID";
    public const string AdMob_BannerAd = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
    public const string AdMob_AllInterstitial = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

    /// <summary>
    /// Placement names handed to ShowPHContent; MainMenu uses PH_MAINMENU, PH_MOREGAMES and
    /// PH_INAPPOPEN.
    /// </summary>
    public const string PH_GAMELAUNCH = "game_launch";
    public const string PH_GAMELAUNCH_ADS = "ads_game_launch";
    public const string PH_GAMERESUME = "game_resume";
    public const string PH_LEVELCOMPLETE = "level_complete";
    public const string PH_STOREOPEN = "store_open";
    public const string PH_MAINMENU = "main_menu";
    public const string PH_MOPUB = "mopub_ads";
    public const string PH_MOREGAMES = "more_games";
	public const string PH_GANGWARSPROMO = "gangwars_promo";
	public const string PH_GANGWARSLEADERBOARDPROMO = "gangwars_leaderboard_promo";
    public const string PH_INAPPOPEN = "iap_open";

    public const int P_ANDROID = 0;
    public const int P_AMAZON = 1;

    /// <summary>
    /// Platform choice fixed to P_ANDROID; no method in this class branches on it.
    /// </summary>
    public const int PLATFORM = P_ANDROID;

    public const string MP_BannerAd = "YOUR_MOPUB_BANNER_AD_UNIT_ID";
    public const string MP_AllInterstitial = "YOUR_MOPUB_INTERSTITIAL_AD_UNIT_ID";
    public const string MP_VIDEO = "YOUR_MOPUB_VIDEO_AD_UNIT_ID";



    /// <summary>
    /// Single shared banner that stays null until RequestAdmobBanner runs; the show and hide
    /// helpers treat null as nothing to do.
    /// </summary>
    public static GoogleMobileAds.Api.BannerView bannerView;
    public static GoogleMobileAds.Api.InterstitialAd interstitial;
    public static bool isBannerLoaded, areAdsInitialized, isExitPressed;
    public static bool Islaunched = false;
    public static void RequestAdmobBanner()
    {
        // Each call builds a new banner and overwrites the field, which is why loadBanner only
        // calls this while bannerView is null.
        bannerView = new BannerView(AdMob_BannerAd, AdSize.Banner, AdPosition.Bottom);
        // The event handlers are instance methods, so a fresh AdManager is made only to carry
        // them; they read and write no instance state.
        AdManager handlers = new AdManager();
        bannerView.OnAdLoaded += handlers.HandleAdLoaded;
        bannerView.OnAdFailedToLoad += handlers.HandleAdFailedToLoad;
        bannerView.OnAdOpening += handlers.HandleAdOpened;
        bannerView.OnAdClosed += handlers.HandleAdClosed;
        bannerView.OnAdLeavingApplication += handlers.HandleAdLeftApplication;
        // When the load succeeds, HandleAdLoaded calls showAdmob, which displays the banner unless
        // ads have been removed by then.
        bannerView.LoadAd(new AdRequest.Builder().Build());
    }
    public static void ShowAdmobBanner()
    {
        if (bannerView != null)
        {
            bannerView.Show();
        }
    }

    public static void HideAdmobBanner()
    {
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }
    /// <summary>
    /// Runs on banner load success and shows the banner at once, so loading a banner also displays
    /// it.
    /// </summary>
    public void HandleAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("HandleAdLoaded event received.");
        showAdmob();
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleFailedToReceiveAd event received with message: "
                            + args.Message);
    }

    public void HandleAdOpened(object sender, System.EventArgs args)
    {
        Debug.Log("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, System.EventArgs args)
    {
        Debug.Log("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, System.EventArgs args)
    {
        Debug.Log("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, System.EventArgs args)
    {
        Debug.Log("HandleAdLeftApplication event received");
    }

    // -------------------------------------------------------
    // Handlers for Interstitial Events
    // -------------------------------------------------------
    // Called when an ad request has successfully loaded.
    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("HandleInterstitialLoaded event received.");
    }

    // Called when an ad request failed to load.
    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleInterstitialFailedToLoad event received with message: "
                            + args.Message);
    }

    // Called when an ad is shown.
    public void HandleInterstitialOpened(object sender, System.EventArgs args)
    {
        Debug.Log("HandleInterstitialOpened event received");
    }

    // Called when the interstitial is closing.
    void HandleInterstitialClosing(object sender, System.EventArgs args)
    {
        Debug.Log("HandleInterstitialClosing event received");
    }

    // Called when the interstitial is closed.
    public void HandleInterstitialClosed(object sender, System.EventArgs args)
    {
        Debug.Log("HandleInterstitialClosed event received");
    }

    // Called when the user will leave the app.
    public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
    {
        Debug.Log("HandleInterstitialLeftApplication event received");
    }
    #region Chartboost
    /// <summary>
    /// Caches an interstitial at the default location, the same location showChartBoost displays
    /// from.
    /// </summary>
    public static void cacheChartBoost()
    {
        if (!PreferenceManager.AdsRemoved)
            Chartboost.cacheInterstitial(CBLocation.Default);
    }
    public static void showChartBoost()
    {
        if (!PreferenceManager.AdsRemoved)
            Chartboost.showInterstitial(CBLocation.Default);
    }
    #endregion 
    #region Admob
    /// <summary>
    /// Creates the banner at most once: calls while bannerView is set do nothing, and any exception
    /// from the SDK call is discarded.
    /// </summary>
    public static void loadBanner()
    {
        if (!PreferenceManager.AdsRemoved)
        {
            try
            {
                if (bannerView == null)
                    RequestAdmobBanner();
            }
            catch
            {
            }
        }
    }
    public static void showAdmob()
    {
        if (!PreferenceManager.AdsRemoved)
        {
            try
            {
                ShowAdmobBanner();
            }
            catch
            {
            }
        }
    }
    /// <summary>
    /// Hiding does not check AdsRemoved, so MainMenu.AdStatus can hide the banner right after
    /// setting that flag.
    /// </summary>
    public static void hideAdmob()
	{
        try
        {
            HideAdmobBanner();
            Debug.Log("Banner is now Hide");
        }
        catch
        {
        }
	}
    #endregion
    #region upsight
    /// <summary>
    /// Each access searches the scene for the object tagged UpsightManager; if none exists, the
    /// lookup returns null and GetComponent throws a NullReferenceException.
    /// </summary>
    public static UpsightAdmanager upSightAdmanager
    {
        get
        {
            return GameObject.FindGameObjectWithTag("UpsightManager").GetComponent<UpsightAdmanager>();
        }
    }
    /// <summary>
    /// The tag, one of the PH_ constants, is passed through unchanged.
    /// </summary>
    public static void ShowPHContent(string tag)
    {
        upSightAdmanager.SendContentRequest(tag);
    }
	#endregion
    #region Mopub
    /// <summary>
    /// Sends a request only when the shared state is neither REQUESTING nor READY, then marks it
    /// REQUESTING; a second call before the ad is shown only logs.
    /// </summary>
    public static void LoadMopubInterstitial()
    {
        Debug.Log("AD_LOG: ADManager.LoadMopubInterstitial");
        if (!PreferenceManager.AdsRemoved)
        {
            if (MoPubAndroidManager.INTERSTITIAL_AD_STATE != MoPubAndroidManager.INTERSTITIAL_STATES.REQUESTING &&
               MoPubAndroidManager.INTERSTITIAL_AD_STATE != MoPubAndroidManager.INTERSTITIAL_STATES.READY)
            {
                Debug.Log("AD_LOG: Loading Interstitial. Ad State: " + MoPubAndroidManager.INTERSTITIAL_AD_STATE);
                MoPubAndroid.requestInterstitalAd(MP_AllInterstitial);
                MoPubAndroidManager.INTERSTITIAL_AD_STATE = MoPubAndroidManager.INTERSTITIAL_STATES.REQUESTING;
            }
            else
            {
                Debug.Log("AD_LOG: Interstitial is already laoded. Ad State: " + MoPubAndroidManager.INTERSTITIAL_AD_STATE);
            }
        }
    }
    /// <summary>
    /// Same guard as LoadMopubInterstitial but with the video unit id; both write the same
    /// INTERSTITIAL_AD_STATE, so a pending interstitial blocks a video request and the other way
    /// round.
    /// </summary>
    public static void LoadMopubVideo()
    {
        Debug.Log("AD_LOG: ADManager.LoadMopubVideo");
        if (!PreferenceManager.AdsRemoved)
        {
            if (MoPubAndroidManager.INTERSTITIAL_AD_STATE != MoPubAndroidManager.INTERSTITIAL_STATES.REQUESTING &&
               MoPubAndroidManager.INTERSTITIAL_AD_STATE != MoPubAndroidManager.INTERSTITIAL_STATES.READY)
            {
                Debug.Log("AD_LOG: Loading Interstitial. Ad State: " + MoPubAndroidManager.INTERSTITIAL_AD_STATE);
                MoPubAndroid.requestInterstitalAd(MP_VIDEO);
                MoPubAndroidManager.INTERSTITIAL_AD_STATE = MoPubAndroidManager.INTERSTITIAL_STATES.REQUESTING;
            }
            else
            {
                Debug.Log("AD_LOG: Interstitial is already laoded. Ad State: " + MoPubAndroidManager.INTERSTITIAL_AD_STATE);
            }
        }
    }
    /// <summary>
    /// Called from EnemySpawnManager.Start when a level begins; it counts plays and picks what to
    /// preload from the new count.
    /// </summary>
    public static void RequestMopub()
    {
        if (PreferenceManager.AdsRemoved)
            return;
        // The counter rises before the checks, so the very first play gets count 1 and sends no
        // request.
        PreferenceManager.NumberOfTimesGameIsPlayed++;
        Debug.Log("Mopub Inside RequestAdMobInterstitial");
        // Multiples of 3 load a video and other counts above 1 load an interstitial: counts 2, 3,
        // 4, 5, 6 give interstitial, video, interstitial, interstitial, video.
        if (PreferenceManager.NumberOfTimesGameIsPlayed > 1 && PreferenceManager.NumberOfTimesGameIsPlayed % 3 == 0)
        {
            Debug.Log("Mopub video load request");
            LoadMopubVideo();
        }
        else if (PreferenceManager.NumberOfTimesGameIsPlayed > 1 && PreferenceManager.NumberOfTimesGameIsPlayed % 3 != 0)
        {
            LoadMopubInterstitial();
            Debug.Log("Mopub full load request");
        }
        else
        {
            Debug.Log("Mopub No request sent");
        }
    }
    /// <summary>
    /// Reads the counter without incrementing it, so it matches the choice RequestMopub made for
    /// the same play; both branches call ShowMopubContent and differ only in their log line, and
    /// count 1 shows nothing.
    /// </summary>
    public static void ShowMopub()
    {
        if (PreferenceManager.AdsRemoved)
            return;
        Debug.Log("Mopub Inside ShowAdmonInterstitial");
		if (PreferenceManager.NumberOfTimesGameIsPlayed > 1 && PreferenceManager.NumberOfTimesGameIsPlayed % 3 == 0)
        {
            Debug.Log("Mopub video show request");

            ShowMopubContent();
        }
        else if (PreferenceManager.NumberOfTimesGameIsPlayed > 1 && PreferenceManager.NumberOfTimesGameIsPlayed % 3 != 0)
        {
            Debug.Log("Mopub full show request");
            ShowMopubContent();
        }
    }
    /// <summary>
    /// Shows only when the shared state is READY; in any other state it logs the state and returns.
    /// </summary>
    public static void ShowMopubContent()
    {
        Debug.Log("AD_LOG: ADManager.ShowMopubContent");
        if (PreferenceManager.AdsRemoved)
            return;
        Debug.Log("AD_LOG: Mopub full show");
        if (MoPubAndroidManager.INTERSTITIAL_AD_STATE == MoPubAndroidManager.INTERSTITIAL_STATES.READY)
        {
            MoPubAndroid.showInterstitalAd();
            // Unlike REQUESTING and READY, SHOWING does not block the next load request.
            MoPubAndroidManager.INTERSTITIAL_AD_STATE = MoPubAndroidManager.INTERSTITIAL_STATES.SHOWING;
        }
        else
        {
            Debug.Log("AD_LOG: Ad is not ready. Ad State: " + MoPubAndroidManager.INTERSTITIAL_AD_STATE);
        }
    }
    #endregion
}
