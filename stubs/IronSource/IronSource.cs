// Stand-in for the IronSource ad network SDK: ads load at once, nothing is drawn, and the SDK's
// events are raised on the main thread in a later frame, in the order the network sends them (a
// rewarded video: opened, rewarded after VideoSeconds, closed half a second later, then its
// availability).
// It records what was shown and logs it (Debug.Log), so the host's player sees each ad.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public static readonly IronSourceBannerSize RECTANGLE = new IronSourceBannerSize("RECTANGLE");
    public IronSourceBannerSize(string description) { Description = description; }
    public string Description { get; }
}

public enum IronSourceBannerPosition { TOP = 1, BOTTOM = 2 }

public class IronSourcePlacement
{
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }
    public string placementName { get; }
    public string rewardName { get; }
    public int rewardAmount { get; }
}

public class IronSourceError
{
    public IronSourceError(int code, string description) { this.code = code; this.description = description; }
    public int code { get; }
    public string description { get; }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;

    [ModuleInitializer]
    internal static void Init() => Engine.Resetting += Clear;

    /// <summary>A new game world starts with no listeners and a new SDK.</summary>
    static void Clear()
    {
        onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = onInterstitialAdClosedEvent = onBannerAdLoadedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onBannerAdLoadFailedEvent = null;
        IronSource.Agent = new IronSource();
    }

    internal static void Send(Action raise, float seconds = 0) => Engine.Post(raise, seconds);
    internal static void VideoOpened() => Send(() => onRewardedVideoAdOpenedEvent?.Invoke());
    internal static void VideoClosed(float seconds) => Send(() => { Debug.Log("[ad] rewarded video closed"); onRewardedVideoAdClosedEvent?.Invoke(); }, seconds);
    internal static void VideoRewarded(IronSourcePlacement p, float seconds) => Send(() => { Debug.Log("[ad] rewarded"); onRewardedVideoAdRewardedEvent?.Invoke(p); }, seconds);
    internal static void VideoAvailability(bool available, float seconds = 0) => Send(() => onRewardedVideoAvailabilityChangedEvent?.Invoke(available), seconds);
    internal static void InterstitialClosed() => Send(() => { Debug.Log("[ad] interstitial closed"); onInterstitialAdClosedEvent?.Invoke(); });
    internal static void BannerLoaded() => Send(() => onBannerAdLoadedEvent?.Invoke());
}

public class IronSource
{
    public static IronSource Agent { get; internal set; } = new IronSource();

    bool _videoReady, _interstitialReady;

    /// <summary>The ad units the app key was initialised with; empty before init.</summary>
    public List<string> AdUnits { get; } = new List<string>();
    public int VideosShown { get; private set; }
    public int InterstitialsShown { get; private set; }
    public int BannersLoaded { get; private set; }
    public int BannerDisplays { get; private set; }
    public bool BannerVisible { get; private set; }
    public bool Paused { get; private set; }

    /// <summary>Whether the player watches the next video to its end (a test may make them close it early).</summary>
    public bool WatchToEnd { get; set; } = true;

    /// <summary>How long a video plays.</summary>
    public float VideoSeconds { get; set; } = 1f;

    /// <summary>
    /// The app key is ignored and a rewarded video becomes available at once, unlike the IronSource
    /// SDK, which uses the key to start and loads its ads over the network.
    /// </summary>
    public void init(string appKey, string[] adUnits)
    {
        AdUnits.AddRange(adUnits);
        if (AdUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO)) SetVideoReady(true);
    }

    void SetVideoReady(bool ready)
    {
        _videoReady = ready;
        IronSourceEvents.VideoAvailability(ready);
    }

    public bool isRewardedVideoAvailable() => _videoReady;

    public void showRewardedVideo()
    {
        if (!_videoReady) return;
        VideosShown++;
        Debug.Log("[ad] rewarded video shows");
        _videoReady = false;
        IronSourceEvents.VideoAvailability(false);
        IronSourceEvents.VideoOpened();
        // The reward placement here is always the same, while the SDK gives the placement set up
        // for the app.
        if (WatchToEnd) IronSourceEvents.VideoRewarded(new IronSourcePlacement("DefaultRewardedVideo", "coin", 1), VideoSeconds);
        IronSourceEvents.VideoClosed(VideoSeconds + 0.5f);
        IronSourceEvents.Send(() => SetVideoReady(true), VideoSeconds + 0.5f);
    }

    /// <summary>
    /// An interstitial is ready at once, without the SDK's network load or its interstitial ready
    /// event.
    /// </summary>
    public void loadInterstitial() => _interstitialReady = AdUnits.Contains(IronSourceAdUnits.INTERSTITIAL);
    public bool isInterstitialReady() => _interstitialReady;

    public void showInterstitial()
    {
        if (!_interstitialReady) return;
        _interstitialReady = false;
        InterstitialsShown++;
        Debug.Log("[ad] interstitial shows");
        IronSourceEvents.InterstitialClosed();
    }

    /// <summary>
    /// Size and position are ignored here; the SDK uses them to lay out the banner.
    /// </summary>
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        BannersLoaded++;
        IronSourceEvents.BannerLoaded();
    }

    public void displayBanner()
    {
        BannerDisplays++;
        BannerVisible = true;
        Debug.Log("[ad] banner shows");
    }

    public void hideBanner() => HideBanner("hidden");
    public void destroyBanner() => HideBanner("destroyed");

    void HideBanner(string how)
    {
        if (BannerVisible) Debug.Log("[ad] banner " + how);
        BannerVisible = false;
    }
    /// <summary>
    /// Only the flag is recorded; the SDK passes the pause on to its native side.
    /// </summary>
    public void onApplicationPause(bool isPaused) => Paused = isPaused;
}
