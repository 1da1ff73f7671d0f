/*
 * Loads a rewarded video ad through Google Mobile Ads, shows it on request and pays a gem reward
 * once the ad reports a reward. The ad callbacks only raise the flags needReward and error, and
 * Update acts on them on the next frame. A reward grants gems, records it and reinitializes hints.
 * A load failure schedules one reload after durationLoad seconds. Closing an ad requests the next
 * one, and the buttons, disabled while an ad is shown, come back on in Update once a new ad
 * reports loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour
{
    public static AdManager I { get; set; }
    public Button[] Buttons;
    /// <summary>
    /// Raised by the reward callback and cleared in Update before granting, so each reward pays
    /// gems once.
    /// </summary>
    bool needReward = false;
    /// <summary>
    /// Raised when loading fails; Update clears it and starts a single delayed reload.
    /// </summary>
    bool error = false;
    /// <summary>
    /// Seconds ReloadAd waits before requesting again after a failed load.
    /// </summary>
    private float durationLoad = 5f;

    public RewardBasedVideoAd rewardBasedVideo;

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {

        string appId = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(appId);

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;

        RequestRewardBasedVideo();
    }

    private void RequestRewardBasedVideo()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        var request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    void Update()
    {
        if (needReward)
        {
            needReward = false;
            BankManager.I.AddGems(DataManager.I.GameDB.VideoReward);
            new SessionChange().WatchAdReward();
            HintConverter.I.Init();
        }

        // Buttons are only switched off in ShowRewardedVideo; this turns them back on every frame
        // while an ad is ready.
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            SetButtonInteractable(true);
        }

        if(error)
        {
            error = false;
            StartCoroutine(ReloadAd());
        }
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        needReward = true;
    }

    public void HandleRewardBasedVideoFailedToLoad(System.Object sender, AdFailedToLoadEventArgs args)
    {
        error = true;
    }

    public void ShowRewardedVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            SetButtonInteractable(false);
            AnaliticsManager.I.AdShow();
        }
        else
        {
            // With nothing loaded, the no-ad dialog is shown and Show is not called.
            DialogHelper.I.NoAdErrorDialog(null);
        }
    }

    IEnumerator ReloadAd()
    {
        yield return new WaitForSeconds(durationLoad);
        RequestRewardBasedVideo();
    }

    private void SetButtonInteractable(bool flag)
    {
        foreach (var button in Buttons)
        {
            button.interactable = flag;
        }
    }

    public bool IsAdLoad()
    {
        return rewardBasedVideo.IsLoaded(); 
    }
}
