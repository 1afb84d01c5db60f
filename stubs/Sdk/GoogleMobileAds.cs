/*
 * Stand-in for Google Mobile Ads (GoogleMobileAds.Api): test ads. A load succeeds on the next frame;
 * a rewarded video's Show raises opening, started, rewarded and closed, an interstitial's opening
 * and closed, each between the OnApplicationPause(true) and (false) that a full-screen ad brings
 * on the phone; a banner shows and hides. Only the members the game calls.
 */
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom,
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();

        private AdSize()
        {
        }
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }

// The test ads never fail to load and never leave the application.
#pragma warning disable CS0067

    public class BannerView
    {
        private bool loaded;
        private bool visible = true;
        private bool shown;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        // As with the SDK, a loaded banner is on screen unless it has been hidden.
        public void LoadAd(AdRequest request)
        {
            UnityEngine.World.NextFrame(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
                UpdateShown();
            });
        }

        public void Show()
        {
            visible = true;
            UpdateShown();
        }

        public void Hide()
        {
            visible = false;
            UpdateShown();
        }

        private void UpdateShown()
        {
            bool now = loaded && visible;
            if (now != shown)
            {
                shown = now;
                Console.WriteLine(shown ? "[AdMob] banner shown" : "[AdMob] banner hidden");
            }
        }
    }

    public class InterstitialAd
    {
        private bool loaded;
        private bool destroyed;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            UnityEngine.World.NextFrame(() =>
            {
                if (destroyed)
                {
                    return;
                }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // An interstitial is shown once.
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Console.WriteLine("[AdMob] interstitial shown");
            StandIn.GameDriver.OverTheGame(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;

        private readonly int generation = UnityEngine.World.Generation;
        private bool loaded;

        private RewardBasedVideoAd()
        {
        }

        // One per world: a reset world gets a fresh one, without the handlers of the last.
        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null || instance.generation != UnityEngine.World.Generation)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            UnityEngine.World.NextFrame(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // The video is watched to its end at once; it is shown once per load.
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Console.WriteLine("[AdMob] rewarded video shown");
            StandIn.GameDriver.OverTheGame(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

#pragma warning restore CS0067
}
