// Stand-in for the ironSource ads SDK, not ironSource's code: written for the game's ad wrapper. Ads are
// available once init is called; an ad shown completes at once (a rewarded video reports its reward).
using System;
using System.Collections.Generic;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();
    /// <summary>
    /// Returns a fixed string here; the real call reports the version of the installed plugin.
    /// </summary>
    public static string pluginVersion() { return "6.8.0"; }

    bool initialized, interstitialLoaded;
    /// <summary>Ads shown, in order: "rewarded" or "interstitial".</summary>
    public readonly List<string> shown = new List<string>();

    public void init(string appKey) { initialized = true; IronSourceEvents.onRewardedVideoAvailabilityChangedEvent?.Invoke(true); }
    public bool isRewardedVideoAvailable() { return initialized; }
    public void showRewardedVideo()
    {
        if (!initialized) return;
        shown.Add("rewarded");
        // Every reward here comes from this one placement with an amount of 1, whatever the real
        // placements give.
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement("DefaultRewardedVideo", "reward", 1));
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }
    public bool isInterstitialReady() { return interstitialLoaded; }
    public void loadInterstitial()
    {
        if (!initialized) return;
        interstitialLoaded = true;
        IronSourceEvents.onInterstitialAdReadyEvent?.Invoke();
    }
    public void showInterstitial()
    {
        if (!interstitialLoaded) return;
        interstitialLoaded = false;
        shown.Add("interstitial");
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }
}

public static class IronSourceEvents
{
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action onInterstitialAdReadyEvent;
    public static Action onInterstitialAdClosedEvent;
}

public class IronSourcePlacement
{
    readonly string placementName, rewardName;
    readonly int rewardAmount;
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName; this.rewardName = rewardName; this.rewardAmount = rewardAmount;
    }
    public string getPlacementName() { return placementName; }
    public string getRewardName() { return rewardName; }
    public int getRewardAmount() { return rewardAmount; }
}
