// A plain stand-in for the Google Mobile Ads service, which these machines can't reach. It holds
// only the members that the game's scripts and the tests call: loads succeed at once, unless a
// test alone has set FailLoads, and showing an ad prints a line naming it.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    // What the stand-in's ads share. Log records each load and destroy for the tests.
    public class StandInAd
    {
        public static bool FailLoads;
        public static readonly List<string> Log = new List<string>();

        private bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // A new run of the service: nothing failing, nothing logged, a new rewarded video.
        public static void Reset()
        {
            FailLoads = false;
            Log.Clear();
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
        }

        protected void Load()
        {
            Log.Add(GetType().Name + " load");
            if (FailLoads)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
            }
            else
            {
                loaded = true;
            }
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public virtual void Show()
        {
            loaded = false;
            Console.WriteLine(GetType().Name + " shown");
        }

        public void Destroy()
        {
            Log.Add(GetType().Name + " destroyed");
        }
    }

    public class BannerView : StandInAd
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }
    }

    // An interstitial is used once: after it is shown it loads no more.
    public class InterstitialAd : StandInAd
    {
        private bool shown;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            if (!shown)
            {
                Load();
            }
        }

        public override void Show()
        {
            base.Show();
            shown = true;
        }
    }

    public class RewardBasedVideoAd : StandInAd
    {
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        // The video plays to its end: the reward, then the close.
        public override void Show()
        {
            base.Show();
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
