/*
 * Keeps one ad controller alive across scenes, loading banner, interstitial and rewarded ads
 * through the Google Mobile Ads plugin and using the StartApp wrapper when a Google ad is not
 * loaded or fails. Awake stores the first instance and runs Initialize once, which subscribes the
 * rewarded-ad events and makes the first requests. Closing an interstitial or rewarded ad requests
 * the next one, and load failures retry after 10 seconds. Game code calls ShowReward, then reads
 * rewardInShow and rewardGet to tell when the ad is over and whether to grant the reward.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first AdsManager to wake; any later copy destroys itself, so only one set of ad
    /// objects exists.
    /// </summary>
    public static AdsManager instance;
    public string appID = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
    public string bannerID = "ca-app-pub-3940256099942544/6300978111"; //"ca-app-pub-3940256099942544/6300978111"; test;
    public string interstitialID = "ca-app-pub-3940256099942544/1033173712"; //"ca-app-pub-3940256099942544/1033173712"; test;
    public string rewardID = "ca-app-pub-3940256099942544/5224354917"; //"ca-app-pub-3940256099942544/5224354917"; test;
    /// <summary>
    /// Number of ShowInterstitialOnDeath calls per shown ad; with 2, every second death shows one,
    /// and a value of 1 or less shows one on every call.
    /// </summary>
    public int deathInterstitial = 2;
    public AdSize bannerSize = AdSize.SmartBanner;
    public AdPosition bannerPosition = AdPosition.Bottom;

    /// <summary>
    /// Set by HandleAdRewards and cleared by ShowReward before each show, so it only reflects the
    /// latest rewarded ad.
    /// </summary>
    public bool rewardGet;
    /// <summary>
    /// True from a successful ShowReward until the rewarded ad's close event.
    /// </summary>
    public bool rewardInShow;

    private BannerView bannerView;
    private InterstitialAd interstitialView;
    private RewardBasedVideoAd rewardView;
    private int deathCount;

    // Use this for initialization
    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            Initialize();
        }
        else
        {
            Destroy(gameObject);
        }
    }

	public void Initialize()
	{
        MobileAds.Initialize(appID);
        rewardView = RewardBasedVideoAd.Instance;
        // The rewarded object is shared and reused, so its events are subscribed once here;
        // subscribing in RequestReward would add another handler on every reload.
        rewardView.OnAdRewarded += HandleAdRewards;
        rewardView.OnAdClosed += HandleAdRewardClose;
        rewardView.OnAdFailedToLoad += HandleAdRewardFailed;
        RequestInterstitial();
        RequestReward();
        RequestBanner();

        // StartApp is set up and preloaded here so it is ready as the fallback for every ad type.
        StartApp.StartAppWrapper.init();
        StartApp.StartAppWrapper.loadAd();
        StartApp.StartAppWrapper.showSplash();
    }
    #region - Banner -
    public void RequestBanner()
	{
		// Destroying the old banner first keeps repeated calls from stacking banner views.
		if(bannerView != null)
        {
            bannerView.Destroy();
        }

        bannerView = new BannerView(bannerID, bannerSize, bannerPosition);
        bannerView.OnAdFailedToLoad += HandleAdBannerFailed;
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        bannerView.Show();
    }
	public void HideBanner()
	{
		if(bannerView != null)
        {
            bannerView.Hide();
        }
        // Also removes any StartApp banner that HandleAdBannerFailed may have added.
        StartApp.StartAppWrapper.removeBanner();
    }
	public void HandleAdBannerFailed(object sender, System.EventArgs args)
	{
        StartApp.StartAppWrapper.BannerPosition p = StartApp.StartAppWrapper.BannerPosition.BOTTOM;
        // Only Top and Bottom are mapped; any other AdPosition keeps the BOTTOM default.
        switch (bannerPosition)
        {
            case AdPosition.Bottom:
                p = StartApp.StartAppWrapper.BannerPosition.BOTTOM;
                break;
            case AdPosition.Top:
                p = StartApp.StartAppWrapper.BannerPosition.TOP;
                break;
        }
        StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.AUTOMATIC, p);
    }
    #endregion

    #region - Interstitial -
    public void RequestInterstitial()
    {
        if(interstitialView != null)
        {
            interstitialView.Destroy();
        }

        interstitialView = new InterstitialAd(interstitialID);
        interstitialView.OnAdClosed += HandleAdInterstitialClose;
        // A failed load is requested again a little later, so a network error does not end ads.
        interstitialView.OnAdFailedToLoad += HandleAdInterstitialFailed;
        AdRequest request = new AdRequest.Builder().Build();
        interstitialView.LoadAd(request);
	}

	public bool isInterstitialReady
	{
		get
		{
			// interstitialView is null until Initialize has run.
			return interstitialView.IsLoaded();
		}
	}

	public void ShowInterstitial()
	{
        // When the Google ad is not loaded, a StartApp ad is shown instead and the next one
        // preloaded.
        if(interstitialView.IsLoaded())
        {
            interstitialView.Show();
        }
        else {
            StartApp.StartAppWrapper.showAd();
            StartApp.StartAppWrapper.loadAd();
        }
    }
    #region - Death Interstitial -
    public void ShowInterstitialOnDeath()
    {
        deathCount++;
        // With deathInterstitial 2: first call makes the count 1 and shows nothing; the second
        // makes it 2, shows an ad and resets to 0, even when StartApp serves it.
        if(deathCount >= deathInterstitial)
        {
            if (interstitialView.IsLoaded())
            {
                interstitialView.Show();
            }
            else
            {
                StartApp.StartAppWrapper.showAd();
                StartApp.StartAppWrapper.loadAd();
            }
            deathCount = 0;
        }
    }
    #endregion

    public void HandleAdInterstitialClose(object sender, System.EventArgs args)
    {
        // An interstitial is shown once, so closing it starts loading a fresh one.
        RequestInterstitial();
    }

    public void HandleAdInterstitialFailed(object sender, System.EventArgs args)
    {
        // Invoke finds the method by its name string, so renaming RequestInterstitial would stop
        // the retry.
        Invoke("RequestInterstitial", 10f);
    }
    #endregion

    #region - Reward -
    public void RequestReward()
	{
        AdRequest request = new AdRequest.Builder().Build();
        rewardView.LoadAd(request, rewardID);
	}

    public void HandleAdRewards(object sender, Reward args)
    {
        rewardGet = true;
    }

    public void HandleAdRewardClose(object sender, System.EventArgs args)
    {
        rewardInShow = false;
        // Reloading right after close lets the next ShowReward succeed.
        RequestReward();
    }

    public void HandleAdRewardFailed(object sender, System.EventArgs args)
    {
        // Tried again later, so a load that failed while offline does not end rewarded ads.
        Invoke("RequestReward", 10f);
    }

    public bool isRewardReady
	{
        get
        {
            return rewardView.IsLoaded();
        }
    }

	public bool ShowReward()
	{
		if(rewardView.IsLoaded())
		{
            // When no rewarded ad is loaded, this returns false and shows no fallback.
            rewardGet = false;
            rewardInShow = true;
            rewardView.Show();
            return true;
		}
        return false;
    }
    #endregion
}
