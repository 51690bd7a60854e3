// The ironSource ad service under Publi.
public class Publi_IronSource {

    public static Publi_IronSource instance;
    const string APP_KEY = "sailorcats_ironsource_key";

    public bool ready;
    public bool interstitialready;
    bool rewarded;

    public Publi_IronSource() {
        instance = this;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += (available) => ready = available;
        // The reward event only sets a flag. The close event passes it to Publi.VideoClosed and
        // then resets it, so a video closed without that event grants nothing.
        IronSourceEvents.onRewardedVideoAdRewardedEvent += (placement) => rewarded = true;
        IronSourceEvents.onRewardedVideoAdClosedEvent += () => {
            Publi.VideoClosed(rewarded);
            rewarded = false;
        };
        IronSourceEvents.onInterstitialAdReadyEvent += () => interstitialready = true;
        // Publi.InterstitialClosed reloads, which comes back to LoadInterstitial.
        IronSourceEvents.onInterstitialAdClosedEvent += Publi.InterstitialClosed;
        IronSource.Agent.init(APP_KEY);
    }

    public void LoadInterstitial() {
        // No load is requested while an interstitial is already loaded.
        if (!interstitialready) {
            IronSource.Agent.loadInterstitial();
        }
    }

    public void ShowInterstitial() {
        // Readiness is cleared on show, so Publi.ShowInterstitial returns false until the ready
        // event fires again.
        interstitialready = false;
        IronSource.Agent.showInterstitial();
    }

    public void ShowRewardedAd() {
        IronSource.Agent.showRewardedVideo();
    }
}
