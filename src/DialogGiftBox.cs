/*
 * Shows a gift box for either a magic stick or a coin amount, with a collect button and a
 * double-by-video button. The caller sets giftType, giftData and the two reward callbacks; collect
 * runs aquireReward, and a finished video runs aquireDoubleReward, each followed by a dismiss.
 */
using UnityEngine;

public class DialogGiftBox : DialogController
{
    [SerializeField]
    GameObject buttonDoubleReward;

    [SerializeField]
    GameObject buttonCollect;

    [SerializeField]
    GameObject textTitle;
    
    [SerializeField]
    Transform gift;

    public GiftType giftType { get; set; }
    /// <summary>
    /// For Coins this must hold a boxed int, because AnimateShow casts it to int.
    /// </summary>
    public object giftData { get; set; }
    public System.Action aquireReward { get; set; }
    public System.Action aquireDoubleReward { get; set; }
    public enum GiftType
    {
        MagicStick,
        Coins
    }
    /// <summary>
    /// Picks the gift prefab by type. For coins, only the child under CoinsNumber whose name equals
    /// the amount is enabled; for example, 50 enables the child named "50". The prefab is then
    /// instantiated under the gift transform.
    /// </summary>
    protected override void AnimateShow()
    {
        base.AnimateShow();
        GameObject gift;
        if (giftType == GiftType.Coins)
        {
            gift = Resources.Load<GameObject>("Prefabs/GiftBox/GiftCoin");
            var coins = (int)giftData;
            Transform numberRoot = gift.transform.Find("GiftCoin/CoinsNumber");
            for (int i = 0; i < numberRoot.childCount; i++)
                numberRoot.GetChild(i).gameObject.SetActive(numberRoot.GetChild(i).gameObject.name == coins.ToString());
        }
        else
        {
            gift = Resources.Load<GameObject>("Prefabs/GiftBox/GiftMagic");
        }
        Instantiate(gift, this.gift);
    }
    protected override void OnDestroy()
    {
        AdManager.GetInstance().RemoveRewardedVideoListener();
        base.OnDestroy();
    }
    public void OnClickCollect()
    {
        AppUtils.Upload103("solitaire_gamegift_collect_click", string.Empty, string.Empty, 0);
        // Tries a full-screen ad before granting the normal reward.
        AdManager.GetInstance().ShowAdIfCan(AdManager.AdEntry.FullScreenEnterGame, "FullScreenGameGift");
        if (aquireReward != null)
            aquireReward();
        Dismiss();
    }

    public void OnClickVideo()
    {
        AdManager.GetInstance().ShowRewardedVideo(giftType == GiftType.Coins ? int.Parse(StatCode.ENTRANCE_REWARDED_VIDEO_FROM_GIFT_BOX_COINS) : int.Parse(StatCode.ENTRANCE_REWARDED_VIDEO_FROM_GIFT_BOX_MAGIC));
        // The listener acts only on Finished: it grants the double reward and dismisses; other
        // states leave the dialog open.
        AdManager.GetInstance().AddRewardedVideoListener((state, arg2, arg3, arg4) =>
        {
            if (state == AdManager.RewardedVideoState.Finished)
            {
                if (aquireDoubleReward != null)
                    aquireDoubleReward();
                Dismiss();
            }
        });
    }
}
