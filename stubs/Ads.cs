// Stand-ins for the ad SDKs, AdMob (GoogleMobileAds.Api) and Unity Ads (UnityEngine.Advertisements):
// no ad network is reached. Each prints what it would show; an interstitial closes at once, and the
// rewarded video plays until the player's answer, which the host hands in.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;

            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        private string adUnitId;
        private AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        public void LoadAd(AdRequest request) => Console.WriteLine("AdMob banner " + adUnitId + " shown at " + position);
    }

    public class InterstitialAd
    {
        private string adUnitId;
        private bool loaded;

        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Console.WriteLine("AdMob interstitial " + adUnitId + " loaded");
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            Console.WriteLine("AdMob interstitial " + adUnitId + " shown and closed");
            AdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static bool initialized;
        private static ShowOptions playing;

        /// <summary>Set by the host while the rewarded placement is still loading.</summary>
        public static bool loading;

        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
            Console.WriteLine("Unity Ads initialised for " + gameId);
        }

        public static bool isReady(string placementId) => initialized && !loading;

        public static void Show(string placementId, ShowOptions options)
        {
            playing = options;
            Console.WriteLine("Unity Ads video " + placementId + " playing: watch, skip or fail");
        }

        /// <summary>The player's answer to the playing video, handed in by the host.</summary>
        public static void Answer(ShowResult result)
        {
            ShowOptions options = playing;
            playing = null;
            options?.resultCallback(result);
        }
    }
}
