// Stand-in for the IronSource ad network SDK: ads load and show at once, nothing is drawn, and the
// SDK's events are raised on the main thread in the next frame, in the order the network sends
// them (a rewarded video: opened, rewarded, closed, then its availability). It records what was
// shown.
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

    internal static void Send(Action raise) => Engine.Post(raise);
    internal static void VideoOpened() => Send(() => onRewardedVideoAdOpenedEvent?.Invoke());
    internal static void VideoClosed() => Send(() => onRewardedVideoAdClosedEvent?.Invoke());
    internal static void VideoRewarded(IronSourcePlacement p) => Send(() => onRewardedVideoAdRewardedEvent?.Invoke(p));
    internal static void VideoAvailability(bool available) => Send(() => onRewardedVideoAvailabilityChangedEvent?.Invoke(available));
    internal static void InterstitialClosed() => Send(() => onInterstitialAdClosedEvent?.Invoke());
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
    public bool BannerVisible { get; private set; }
    public bool Paused { get; private set; }

    /// <summary>Whether the player watches the next video to its end (a test may make them close it early).</summary>
    public bool WatchToEnd { get; set; } = true;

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
        SetVideoReady(false);
        IronSourceEvents.VideoOpened();
        if (WatchToEnd) IronSourceEvents.VideoRewarded(new IronSourcePlacement("DefaultRewardedVideo", "coin", 1));
        IronSourceEvents.VideoClosed();
        SetVideoReady(true);
    }

    public void loadInterstitial() => _interstitialReady = AdUnits.Contains(IronSourceAdUnits.INTERSTITIAL);
    public bool isInterstitialReady() => _interstitialReady;

    public void showInterstitial()
    {
        if (!_interstitialReady) return;
        _interstitialReady = false;
        InterstitialsShown++;
        IronSourceEvents.InterstitialClosed();
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        BannersLoaded++;
        IronSourceEvents.BannerLoaded();
    }

    public void displayBanner() => BannerVisible = true;
    public void hideBanner() => BannerVisible = false;
    public void destroyBanner() => BannerVisible = false;
    public void onApplicationPause(bool isPaused) => Paused = isPaused;
}
