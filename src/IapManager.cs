/*
 * Tracks purchase state for ten numbered products and trades messages with the native host to
 * query and buy them. Awake queries products 0 to 9, and each reply arrives as a JSON string
 * through HandleMessage. HandleMessage either runs a handler registered for a string sku or passes
 * the numeric product to OnNotifyPurchase. OnNotifyPurchase writes the shared static sPurchased
 * table and grants subscription rewards. It also raises onPurchaseUpdateEvent, uploads stats and
 * resets coin packs so they can be bought again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IapManager : MonoBehaviour {
    private const int MSG_GP_START_PURCHASE = 4004; //Msg to Java -> MainActivity. Start Purchase FIST
    private const int MSG_IAP_NOTIFY_PURCHASE_TO_UNITY = 4005; //Msg from Java -> MainActivity. Notify Unity I am purchased. Change Purchased Flag DONOT CHANGE NUMBER!!!
    private const int MSG_IAP_START_QUERY = 4006; //Msg to Java -> MainActivity. Query purchased flag. DO not change number!!!

    /// <summary>
    /// These ids are the indexes into sPurchased and the arg1 exchanged with the host. Querying
    /// covers ids 0 through SKU_ID_VIP_12MO.
    /// </summary>
    public const int SKU_ID_REMOVE_AD = 0;
    public const int SKU_ID_COINS_27000_AND_REMOVE_AD = 1;
    public const int SKU_ID_COINS_7000_AND_REMOVE_AD = 2;
    public const int SKU_ID_COINS_2500 = 3;
    public const int SKU_ID_COINS_5500 = 4;
    public const int SKU_ID_COINS_10000 = 5;
    public const int SKU_ID_COINS_27000 = 6;
    public const int SKU_ID_VIP_1MO = 7;
    public const int SKU_ID_VIP_6MO = 8;
    public const int SKU_ID_VIP_12MO = 9;

    /// <summary>
    /// Caches the first true result of IsAllQueried, so the scan of all ten states stops once every
    /// product has answered.
    /// </summary>
    private bool isAllQueried = false;
    /// <summary>
    /// State per product, shared by all instances: 0 means no reply yet, 1 means purchased and -1
    /// means queried but not purchased. Ids outside 0 to 63 throw IndexOutOfRangeException.
    /// </summary>
    private static int[] sPurchased = new int[64];
    /// <summary>
    /// Handlers keyed by sku string. HandleMessage invokes one on a successful reply that carries
    /// that sku, and nothing shown removes them.
    /// </summary>
    private static Dictionary<string, Action<string>> mPurchaseDelg = new Dictionary<string, Action<string>>();

    // #! make sure this match the msg SET {@link IapManager.java#Constants#skus} !#
    private readonly Dictionary<int, int> SKU_TABS = new Dictionary<int, int>() {
        { SKU_ID_REMOVE_AD, 1 },
        { SKU_ID_COINS_2500, 2 },
        { SKU_ID_COINS_5500, 3 },
        { SKU_ID_COINS_10000, 4 },
        { SKU_ID_COINS_27000, 5 },
        { SKU_ID_COINS_27000_AND_REMOVE_AD, 5 },
        { SKU_ID_COINS_7000_AND_REMOVE_AD, 6 }
    };

    public static int subsRewardThemeId {
        get;
        set;
    }

    /// <summary>
    /// Ids 3 to 6 are the four plain coin packs. OnNotifyPurchase resets them to -1 after each
    /// purchase, so Purchase sends them again.
    /// </summary>
    private const int INDEX_SKU_ONE_OFF_START = SKU_ID_COINS_2500;
    private const int INDEX_SKU_ONE_OFF_END = SKU_ID_COINS_27000;

    /// <summary>
    /// The event fires only when a product moves from -1 to purchased. newValue is 1 even for coin
    /// packs, which are reset right after.
    /// </summary>
    public delegate void OnPurchaseUpdate(int id, int oldValue, int newValue);
    public static event OnPurchaseUpdate onPurchaseUpdateEvent;

    private void Awake() {
        QueryAll();
        DontDestroyOnLoad(this);
    }

    private void QueryAll() {
        for(int key = 0; key <= SKU_ID_VIP_12MO; ++key) {
            Query(key);
        }
    }

    private bool IsAllQueried() {
        if(isAllQueried) return true;

        for(int key = 0; key <= SKU_ID_VIP_12MO; ++key) {
            if(sPurchased[key] == 0) return false;
        }

        isAllQueried = true;
        return isAllQueried;
    }

    // query skuDetails
    public void Query(int id) {
        // Only products with no reply yet are asked, so calling this again after an answer sends
        // nothing.
        if(sPurchased[id] == 0) AppUtils.SendHostMessage(MSG_IAP_START_QUERY, id, 0);
    }

    // hold delg until native reports success.
    public static void AddHandle(string skuid, Action<string> delg) {
        // One handler per sku: registering again replaces the earlier one.
        if(mPurchaseDelg.ContainsKey(skuid)) {
            mPurchaseDelg[skuid] = delg;
        } else {
            mPurchaseDelg.Add(skuid, delg);
        }
    }

    public static bool IsQueried(int id) {
        return !(sPurchased[id] == 0);
    }

    public static bool IsPurchased(int id) {
        return sPurchased[id] > 0;
    }

    public static bool IsQueriedNotPurchased(int id) {
        return sPurchased[id] < 0;
    }

    public static void Purchase(int id) {
        Debug.Log("IapManager -> Purchase : skuId = " + id + " curState = " + sPurchased[id]);

        // A repeat buy of the bundle is redirected to the plain pack: id 1 in state 1 becomes id
        // 6.
        if(id == SKU_ID_COINS_27000_AND_REMOVE_AD && sPurchased[id] == 1) {
            id = SKU_ID_COINS_27000;
        }

        Debug.Log("purchase ?? " + sPurchased[id]);

        // The request goes out only for a product that is queried and not owned. A product in
        // state 0 or 1 sends nothing.
        if(sPurchased[id] < 0) AppUtils.SendHostMessage(MSG_GP_START_PURCHASE, id, 0);
    }

    // 外部储存支付硬币 不影响原有逻辑
    public static void Purchase(string skuID) {
        Debug.Log("IapManager -> Purchase : skuId = " + skuID);

        // This path bypasses the state table. arg1 -1 marks a string-sku purchase, and the sku
        // travels in the extra field.
        AppUtils.SendHostMessage(MSG_GP_START_PURCHASE, -1, 0, skuID);
    }

    public void HandleMessage(string msgString) {
        Message msg = Message.Obtain(msgString);
        switch(msg.what) {
        case MSG_IAP_NOTIFY_PURCHASE_TO_UNITY: {
            int skuId = msg.arg1;

            bool isPurchased = msg.arg2 != 0;
            Debug.Log("Received an message : MSG_IAP_NOTIFY_PURCHASE_TO_UNITY -> skuId = " + skuId + " isPurchase ? " + isPurchased);

            // A negative id is the reply to a string-sku purchase. Its upload runs whether or not
            // the purchase succeeded and passes the success flag.
            if(skuId < 0) {
                // callback
                string skuVal = msg.extra;
                if(isPurchased && mPurchaseDelg.ContainsKey(skuVal)) {
                    mPurchaseDelg[skuVal](skuVal);
                }

                // skuVal match not SkuIndex
                string param2 = "1";

                AppUtils.Upload101("solitaire_pay_buy", "", param2, skuVal, isPurchased);
            } else {
                OnNotifyPurchase(skuId, isPurchased);   
            }
            break;
        }
        default:
            break;
        }
    }

    private void OnNotifyPurchase(int index, bool purchased) {
        // This local copy is captured before the state is written, then set true below if this
        // reply completes the set. That way the vip sync runs on the very reply that finishes
        // querying.
        bool isAllQueried = IsAllQueried();

        int oldPurchased = sPurchased[index];
        sPurchased[index] = purchased ? 1 : -1;

        if(!isAllQueried && IsAllQueried()) {
            isAllQueried = true;
        }

        // A purchase counts as new only when the previous state was -1. A first reply (old 0) that
        // reports an owned product gives no reward, event or upload, while -1 followed by
        // purchased does.
        bool purchaseStateUpdated = purchased && (oldPurchased == -1);
        Debug.Log(" dev : OnNotifyPurchase -> skuID = " + index + " is purchased oldPurchased = " + oldPurchased);

        string param2 = "";

        // Update all vip related stuff once all products are queried
        if(isAllQueried) {
            // The vip pref is saved only when it differs from IsVip.
            if(index == SKU_ID_VIP_1MO ||
               index == SKU_ID_VIP_6MO ||
               index == SKU_ID_VIP_12MO) {
                bool vip = IsVip();
                if(Prefs.Instance.GetInt("vip") != (vip ? 1 : 0)) {
                    Prefs.Instance.SetInt("vip", vip ? 1 : 0);
                    Prefs.Instance.Save();
                }
            }
        }
        if(purchaseStateUpdated) {
            print("IsAllQueried True");
            if(index == SKU_ID_VIP_1MO || index == SKU_ID_VIP_6MO || index == SKU_ID_VIP_12MO) {
                bool vip = IsVip();
                print("IsVip: " + vip);
                if(vip) {
                    // Show Dialog
                    GameObject prefab = DialogManager.Instance.LoadDialog("DialogSubscriptionReward");
                    DialogSubscriptionReward d = DialogManager.Instance.ShowDialog(prefab) as DialogSubscriptionReward;

                    ThemeBean themeBean;
                    // A configured theme id wins over a random pick. If no theme is found, the
                    // reward is 10000 coins instead of 5000 coins plus the theme.
                    if(subsRewardThemeId > 0) {
                        themeBean = ThemeParser.GetBean(subsRewardThemeId);
                    } else {
                        themeBean = ThemeStore.Instance.GetRandomAwardableTheme();
                    }

                    if(themeBean != null) {
                        Prefs.Instance.SetInt("vip", vip ? 1 : 0);

                        ResourceController.GetInstance().GainCoins(5000, (int)Stats.CoinsGainedSpecificType.s_Subscription);

                        OwnedItems.GetInstance().SetOwnedCount(themeBean.id, 1);
                        OwnedItems.GetInstance().OutputToPrefs();

                        Prefs.Instance.Save();

                        d.SetCoins(5000, true);
                    } else {

                        Prefs.Instance.SetInt("vip", vip ? 1 : 0);

                        ResourceController.GetInstance().GainCoins(10000, (int)Stats.CoinsGainedSpecificType.s_Subscription);
                        d.SetCoins(10000, false);
                    }
                    Prefs.Instance.Save();
                } else {
                    Prefs.Instance.SetInt("vip", 0);
                    Prefs.Instance.Save();
                }
            }
            if(onPurchaseUpdateEvent != null) {
                onPurchaseUpdateEvent(index, oldPurchased, sPurchased[index]);
            }
        }

        /* SubscriptionStatus */
        print("VIP Level = " + Prefs.Instance.GetInt("vip"));

        // 友盟统计
        param2 = index == SKU_ID_REMOVE_AD ? "1" : "2";
        // Only new purchases of products listed in SKU_TABS are uploaded, with the mapped number.
        // Subscriptions are absent from the table, so they upload nothing here.
        if(SKU_TABS.ContainsKey(index) && purchaseStateUpdated) {
            AppUtils.Upload101("solitaire_pay_buy", "", param2, SKU_TABS[index], true);
        }

        print ("index == " + index + "   purchased == " + sPurchased[index]);

        // This runs after the event and the upload, so both still see 1. Coin packs then drop back
        // to -1.
        if(IsOneOffPurchase(index)) {
            sPurchased[index] = -1;
        } else {
            sPurchased[index] = purchased ? 1 : -1;
        }
    }

    private bool IsVip() {
        bool isvip = false;
        isvip = isvip || sPurchased[SKU_ID_VIP_1MO] == 1;
        isvip = isvip || sPurchased[SKU_ID_VIP_6MO] == 1;
        isvip = isvip || sPurchased[SKU_ID_VIP_12MO] == 1;
        return isvip;
    }

    private static bool IsOneOffPurchase(int id) {
        return id >= INDEX_SKU_ONE_OFF_START && id <= INDEX_SKU_ONE_OFF_END;
    }
}
