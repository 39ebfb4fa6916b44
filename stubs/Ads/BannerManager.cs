// Stands in for the ad service's banner. No banner is ever shown: every event the game reports
// is answered on the next frame with Finished (banner gone, height 0) to the banner listeners.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BannerManager
{
    public enum SourceEvent
    {
        StartFirstFrame,
        StartNewGame,
        GameWinBegin,
        GameWinEnd,
        DialogShown,
        DialogHide
    }

    private static BannerManager sInstance;

    private readonly List<Action<AdManager.AdState, int>> mListeners = new List<Action<AdManager.AdState, int>>();

    public static BannerManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new BannerManager();
        }
        return sInstance;
    }

    public void InjectEvent(SourceEvent sourceEvent)
    {
        EngineLoop.Post(() =>
        {
            foreach (Action<AdManager.AdState, int> listener in mListeners.ToArray())
            {
                listener(AdManager.AdState.Finished, 0);
            }
        });
    }

    public void AddBannerListener(Action<AdManager.AdState, int> listener)
    {
        mListeners.Add(listener);
    }

    public void RemoveBannerListener(Action<AdManager.AdState, int> listener)
    {
        mListeners.Remove(listener);
    }
}
