/*
 * Fronts the ad service. Initialize creates Publi_IronSource if there is none and loads an
 * interstitial. The Show methods play ads. The service's close events come back through
 * InterstitialClosed and VideoClosed, which clear onInterstitial and onVideo.
 */
using System;

// The game's ads: a rewarded video on request and an interstitial after some events (not with no-ads bought).
public static class Publi {

    public static bool onVideo;
    public static bool onInterstitial;
    static Action rewardCallback;

    public static bool ready {
        get { return Publi_IronSource.instance != null && Publi_IronSource.instance.ready; }
    }

    static bool NoAds {
        get {
            // ForceOff always means no ads. Otherwise the no-ads purchase counts unless the debug
            // value is ForceOn.
            return Testling.noAdsDebug == Testling.ForceAds.ForceOff || (Purchases.noads && Testling.noAdsDebug != Testling.ForceAds.ForceOn);
        }
    }

    public static void Initialize() {
        if (Publi_IronSource.instance == null) {
            new Publi_IronSource();
        }
        ReloadInterstitial();
    }

    public static void ReloadInterstitial() {
        if (!NoAds) {
            Publi_IronSource.instance.LoadInterstitial();
        }
    }

    public static bool ShowInterstitial() {
        if (NoAds || !Publi_IronSource.instance.interstitialready) {
            return false;
        }
        onInterstitial = true;
        Publi_IronSource.instance.ShowInterstitial();
        return true;
    }

    /// <summary>
    /// Only one reward callback is held, so a second call before the close replaces it. No-ads does
    /// not stop rewarded videos.
    /// </summary>
    public static void ShowRewardedAd(Action _onRewarded) {
        rewardCallback = _onRewarded;
        onVideo = true;
        Publi_IronSource.instance.ShowRewardedAd();
    }

    // From the ad service, when an ad is closed.
    public static void InterstitialClosed() {
        onInterstitial = false;
        ReloadInterstitial();
    }

    public static void VideoClosed(bool _rewarded) {
        onVideo = false;
        // The callback is cleared before it runs, so one that starts another video keeps its new
        // callback.
        Action callback = rewardCallback;
        rewardCallback = null;
        if (_rewarded && callback != null) {
            callback();
        }
    }
}
