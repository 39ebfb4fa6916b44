/*
 * Keeps the player's coin balance in memory, mirrors each change into Prefs.COIN, passes the new
 * total to registered callbacks and reports every change through AppUtils. The singleton reads the
 * stored balance once, when first created, and from then on treats mCurCoins as the source. Writes
 * to Prefs.COIN made elsewhere are therefore not picked up and are replaced by the next
 * ConsumeCoins or GainCoins. It also credits coins when IapManager reports a recognized purchase.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceController
{
    public delegate void OnResourceChangeCallback(int currentValue);

    private static ResourceController sInstance;
    private Prefs mPrefsInstance;
    private int mCurCoins;
    private List<OnResourceChangeCallback> mCallbacks = new List<OnResourceChangeCallback>();

    private ResourceController()
    {
        mPrefsInstance = Prefs.Instance;
        mCurCoins = mPrefsInstance.GetInt(Prefs.COIN);
        // Purchase updates are credited only after GetInstance has been called at least once.
        IapManager.onPurchaseUpdateEvent += OnPurchaseResult;
    }

    public static ResourceController GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new ResourceController();
        }
        return sInstance;
    }

    public bool ConsumeCoins(int cost, int tab)
    {
        // With 100 coins, a cost of 150 fails, shows the coin dialog and changes nothing, while a
        // cost of 30 leaves 70. Spending down to exactly 0 is allowed.
        if (mCurCoins - cost < 0)
        {
            OnCoinsNotEnough();
            return false;
        }

		mCurCoins -= cost;
		// SetInt also fires the Prefs COIN listener, which uploads the new total before
		// NotifyCallback runs.
		mPrefsInstance.SetInt (Prefs.COIN, mCurCoins);
		mPrefsInstance.Save ();
		NotifyCallback ();
		// The change is reported as a negative amount, for example "-30".
		cost = -cost;
		AppUtils.Upload101WithTab ("solitaire_coin_change", cost.ToString(), tab);
		return true;
    }

    public void GainCoins(int addend,bool showDialog, int tab)
    {
        mCurCoins += addend;
        mPrefsInstance.SetInt(Prefs.COIN, mCurCoins);
        mPrefsInstance.Save();

        NotifyCallback();
		AppUtils.Upload101WithTab ("solitaire_coin_change", addend.ToString(), tab);
        if (showDialog)
        {

            GameObject gameObject = DialogManager.Instance.LoadDialog("DialogGotCoins");
            DialogGotCoinsController dialogController = DialogManager.Instance.ShowDialog(gameObject) as DialogGotCoinsController;
            // The dialog is given the amount just added, not the new balance.
            dialogController.coinsCount = addend;
        }

    }
    public void GainCoins(int addend,int tab)
    {
        GainCoins(addend,false,tab);
    }

    public void AddResourceChangeCallback(OnResourceChangeCallback callback)
    {
        mCallbacks.Add(callback);
    }

    public void RemoveResourceChangeCallback(OnResourceChangeCallback callback)
    {
        mCallbacks.Remove(callback);
    }

    private void OnCoinsNotEnough()
    {
        DialogCoinsController.Show();
		AppUtils.Upload101WithEntrance ("solitaire_coin", string.Empty,StatCode.ENTRANCE_COIN_SHOW_LACK);
    }

    private void NotifyCallback()
    {
        if (mCallbacks.Count > 0)
        {
            for (int i = 0; i < mCallbacks.Count; i++)
            {
                // Each callback receives the in-memory balance, in the order the callbacks were
                // added.
                mCallbacks[i](mCurCoins);
            }
        }
    }
    public void OnPurchaseResult(int skuId, int oldValue, int newValue)
    {
        // Coins are credited only when the value changes to 1. For example, skuId 4 going from 0
        // to 1 adds 7150 coins with the dialog and tab 1. An unlisted skuId leaves gainCoins at 0,
        // so nothing is credited.
        if ((oldValue != newValue) && (newValue == 1))
        {
            int gainCoins = 0;
            switch (skuId)
            {
                case 3:
                    gainCoins = 2500;
                    break;
                case 4:
                    gainCoins = 7150;
                    break;
                case 5:
                    gainCoins = 15625;
                    break;
                case 6:
                    gainCoins = 32250;
                    break;
                case 2:
                    gainCoins = 7000;
                    break;
                case 1:
                    gainCoins = 32250;
                    break;
            }
            Debug.Log("SkuId = " + skuId + " gainCoins = " + gainCoins);
            if (gainCoins > 0)
            {
                GainCoins(gainCoins, true, 1);
            }
               
        }
    }
}
