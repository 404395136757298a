/*
 * Drives banner, interstitial and rewarded video ads through the Google Mobile Ads SDK for a
 * level-based game. Start restores the saved level count, picks the level for the first
 * interstitial and attaches the load-failure and reward handlers. Update then issues banner and
 * interstitial loads whenever their request flags are clear. The game reports each new count
 * through InformManager, which shows an interstitial only when that count equals the scheduled
 * level. A granted reward marks the GameController's current level solved.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour
{
    private int level;
    /// <summary>
    /// Level count at which the next interstitial is shown. It is compared for equality, so the
    /// count must land on it exactly.
    /// </summary>
    private int nextAdlevel;

    [SerializeField]
    private string AppID = "YOUR_ADMOB_APP_ID";
    [SerializeField]
    private string BannerID = "YOUR_ADMOB_BANNER_UNIT_ID";
    [SerializeField]
    private string InterstitialID = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    [SerializeField]
    private string RewardedID = "YOUR_ADMOB_REWARDED_UNIT_ID";

    private BannerView banner;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardedVideo;

    private Boolean bannerShown = false;
    private Boolean interstitialRequested = false;
    /// <summary>
    /// One-time retry permits, one per ad type. Nothing sets them back to true, so each failure
    /// handler retries at most once per session.
    /// </summary>
    private Boolean FTBanner = true;
    private Boolean FTInter = true;
    private Boolean FTReward = true;

    private GameController gm;

    public GameObject skip;

    void Awake()
    {
        // This runs in Awake so the SDK is initialized before Start builds the ad objects.
        MobileAds.Initialize(AppID);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (PlayerPrefs.HasKey("Zaeler"))
        {
            level = PlayerPrefs.GetInt("Zaeler");
            // Random.Range with ints excludes the upper bound, so a saved count of 5 gives 7 or 8.
            nextAdlevel = UnityEngine.Random.Range(level + 2, level + 4);
        }
        else
        {
            level = 0;
            // With no saved count, the first interstitial comes at 8, 9 or 10.
            nextAdlevel = UnityEngine.Random.Range(level + 8, level + 11);
        }

        banner = new BannerView(BannerID, AdSize.SmartBanner, AdPosition.Bottom);
        banner.OnAdFailedToLoad += HandleOnAdFailedToLoadBanner;

        interstitial = new InterstitialAd(InterstitialID);
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoadInter;
       
        rewardedVideo = RewardBasedVideoAd.Instance;
        rewardedVideo.OnAdFailedToLoad += HandleOnAdFailedToLoadReward;
        rewardedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;

        gm = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        // The first rewarded load waits ten seconds. Invoke finds the method by its name string,
        // so renaming RequestRewarded silently breaks this call.
        Invoke("RequestRewarded", 10);
    }

    // Update is called once per frame
    void Update()
    {
        if (!bannerShown)
        {
            RequestBanner();
        }

        if(!interstitialRequested)
        {
            RequestInterstitial();
        }
    }

    void RequestBanner()
    {
        AdRequest request = new AdRequest.Builder().Build();
        banner.LoadAd(request);
        // Nothing clears this flag, so Update loads the banner only once; after that, only the
        // failure handler can reload it.
        bannerShown = true;
    }

    void RequestInterstitial()
    {
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
        interstitialRequested = true;   
    }

    void RequestRewarded()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardedVideo.LoadAd(request, RewardedID);
    }

    public void ShowInterstitial()
    {
        if(level == nextAdlevel)
        {
            Debug.Log("SHOWWW");
            if (interstitial.IsLoaded())
            {
                interstitial.Show();

                // A shown interstitial can't load again, so a new one takes its place.
                interstitial = new InterstitialAd(InterstitialID);
                interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoadInter;
            }

            // This is rescheduled even when no ad was loaded. At level 6 the next interstitial
            // comes at 8, 9 or 10.
            nextAdlevel = UnityEngine.Random.Range(level+2, level+5);

            // Clearing the flag makes the next Update load the replacement interstitial.
            interstitialRequested = false;
        }
       
    }

    public void ShowRewarded()
    {
        if(rewardedVideo.IsLoaded())
        {
            rewardedVideo.Show();
        }
              
    }

    public void InformManager(int newCount)
    {
        level = newCount;
        ShowInterstitial();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        skip.gameObject.SetActive(false);
        // The reward skips the current level: it hides the skip object and marks the level solved.
        gm.getCurrentLvl().SetSolved();

    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Closing the shown rewarded ad triggers the load of the next one.
        RequestRewarded();
    }

    //Handlers for Failed to load and FTLogic
    #region private voids

    public void HandleOnAdFailedToLoadBanner(object sender, AdFailedToLoadEventArgs args)
    {
        if(FTBanner)
        {
            FTBanner = false;
            RequestBanner();
        }
    }

    public void HandleOnAdFailedToLoadInter(object sender, AdFailedToLoadEventArgs args)
    {
        // This is cleared on every failure, so once the retry is spent, Update still issues a
        // fresh request on the following frame.
        interstitialRequested = false;
        if(FTInter)
        {
            FTInter = false;
            RequestInterstitial();
        }
        
    }

    public void HandleOnAdFailedToLoadReward(object sender, AdFailedToLoadEventArgs args)
    {
        if(FTReward)
        {
            FTReward = false;
            RequestRewarded();
        }
    }

    public Boolean RewardIsLoaded()
    {
        return rewardedVideo.IsLoaded();
    }

    private void OnApplicationQuit()
    {
        // Only the banner and interstitial are destroyed here; the rewarded ad comes from the
        // shared Instance.
        banner.Destroy();
        interstitial.Destroy();
    }
    #endregion
}
