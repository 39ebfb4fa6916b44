// Stands in for the ad service (interstitial, native and rewarded video ads). There is no ad
// network: nothing is loaded, interstitials never show, and a rewarded video plays at once and
// reports Finished to its listener on the next frame, as the ad service answers asynchronously.
using System;
using UnityEngine;

public class AdManager
{
    public enum AdEntry
    {
        FullScreenEnterGame,
        FullScreenExitApp,
        GameMenu
    }

    public enum AdState
    {
        Shown,
        Finished
    }

    public enum RewardedVideoState
    {
        Finished
    }

    /// <summary>
    /// Shortest time in seconds between two interstitials.
    /// </summary>
    public static int interstitialInterval = 60;

    private static AdManager sInstance;

    // One listener at a time: adding replaces it, removing clears it.
    private Action<RewardedVideoState, int, int, string> mRewardedVideoListener;

    public static AdManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new AdManager();
        }
        return sInstance;
    }

    public void LoadAllAds()
    {
    }

    public void PreloadRewardedVideos()
    {
    }

    public void TryShowLaunchInterstitial()
    {
    }

    /// <summary>
    /// Returns whether an interstitial was shown; none ever is.
    /// </summary>
    public bool ShowAdIfCan(AdEntry entry, string source, Action onClosed = null)
    {
        return false;
    }

    public bool ShowAdOutOfIntervalIfCan(AdEntry entry, int interval, string source)
    {
        return false;
    }

    public bool IsAdLoaded(AdEntry entry)
    {
        return false;
    }

    /// <summary>
    /// True once a product that removes ads (SKU 0, 1 or 2) is purchased, as IapManager records it.
    /// </summary>
    public bool IsAdRemoved()
    {
        return IapManager.IsPurchased(IapManager.SKU_ID_REMOVE_AD)
            || IapManager.IsPurchased(IapManager.SKU_ID_COINS_27000_AND_REMOVE_AD)
            || IapManager.IsPurchased(IapManager.SKU_ID_COINS_7000_AND_REMOVE_AD);
    }

    /// <summary>
    /// Ads are skipped when they are removed or the player is vip.
    /// </summary>
    public bool IsAdEvaded()
    {
        return IsAdRemoved() || Prefs.Instance.GetInt(Prefs.VIP_LV) > 0;
    }

    public int GetAdVmid(AdEntry entry)
    {
        return (int)entry;
    }

    /// <summary>
    /// The video finishes at once; the listener set when the next frame starts hears Finished.
    /// </summary>
    public void ShowRewardedVideo(int videoId)
    {
        EngineLoop.Post(() =>
        {
            if (mRewardedVideoListener != null)
            {
                mRewardedVideoListener(RewardedVideoState.Finished, videoId, 0, string.Empty);
            }
        });
    }

    public void AddRewardedVideoListener(Action<RewardedVideoState, int, int, string> listener)
    {
        mRewardedVideoListener = listener;
    }

    public void RemoveRewardedVideoListener()
    {
        mRewardedVideoListener = null;
    }
}
