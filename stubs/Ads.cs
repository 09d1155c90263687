// Stand-ins for the two ad plug-ins (Google Mobile Ads and StartApp). No ad service runs here and none is
// rebuilt: Google loads succeed at once unless a test sets AdRequest.noFill, a shown ad prints one line
// and closes at once, and a rewarded video is earned only when a test sets RewardBasedVideoAd.earnReward.
// Each StartApp call prints one line.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Console.WriteLine("Google ads initialised"); }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class Reward : EventArgs { }

    public class AdRequest
    {
        // Set only by a test's own call: every load fails, as when the network has no ad to fill.
        public static bool noFill;

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        readonly AdPosition position;
        bool loaded;

        public event EventHandler OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.position = position; }

        public void LoadAd(AdRequest request)
        {
            loaded = !AdRequest.noFill;
            if (!loaded) OnAdFailedToLoad?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (loaded) Console.WriteLine("Google banner shown at " + position);
        }

        public void Hide() { Console.WriteLine("Google banner hidden"); }

        public void Destroy() { loaded = false; }
    }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler OnAdClosed;
        public event EventHandler OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = !AdRequest.noFill;
            if (!loaded) OnAdFailedToLoad?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("Google interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        // Set only by a test's own call: the viewer watches to the end and earns the reward.
        public static bool earnReward;
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        bool loaded;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler OnAdClosed;
        public event EventHandler OnAdFailedToLoad;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = !AdRequest.noFill;
            if (!loaded) OnAdFailedToLoad?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("Google rewarded video shown");
            if (earnReward) OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace StartApp
{
    public static class StartAppWrapper
    {
        public enum BannerType { AUTOMATIC }

        public enum BannerPosition { BOTTOM, TOP }

        public static void init() { Console.WriteLine("StartApp initialised"); }

        public static void loadAd() { Console.WriteLine("StartApp ad loaded"); }

        public static void showSplash() { Console.WriteLine("StartApp splash shown"); }

        public static void addBanner(BannerType type, BannerPosition position) { Console.WriteLine("StartApp banner added at " + position); }

        public static void removeBanner() { Console.WriteLine("StartApp banner removed"); }

        public static void showAd() { Console.WriteLine("StartApp ad shown"); }
    }
}
