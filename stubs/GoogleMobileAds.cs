// Stand-in for Google Mobile Ads' rewarded video: loading succeeds a frame later unless the phone
// is offline, and Show raises the reward and the close. No ad service behind it.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public sealed class AdRequest
    {
        public sealed class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public sealed class Reward : EventArgs
    {
    }

    public sealed class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public sealed class RewardBasedVideoAd
    {
        static RewardBasedVideoAd _instance;
        bool _loaded;

        public static RewardBasedVideoAd Instance => _instance ??= new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Engine.Post(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                    return;
                }
                _loaded = true;
            });
        }

        public bool IsLoaded() => _loaded;

        /// <summary>
        /// Raises the reward, then the close, at once and shows no ad; the real SDK plays a
        /// full-screen ad first and raises these events later.
        /// </summary>
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.Log("[ad] rewarded video shown");
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
