/*
 * A purchase dialog: each button starts an in-app purchase by product index and logs a click stat
 * with the matching tab code. The static Show picks which dialog prefab to open.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogCoinsController : DialogController
{
    [SerializeField] Text txtPackOne;

	public void OnClickBigPack()
	{
        IapManager.Purchase(2);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", StatCode.TAB_PAY_BIG_PACK, false);
	}
    public void OnClickPackOne()
    {
        IapManager.Purchase(3);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", StatCode.TAB_PAY_COINS_2500, false);
    }
    public void OnClickPackTwo()
    {
        IapManager.Purchase(4);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", StatCode.TAB_PAY_COINS_5500, false);
    }
    public void OnClickPackThree()
    {
        IapManager.Purchase(5);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", StatCode.TAB_PAY_COINS_10000, false);
    }
    public void OnClickPackFour()
    {
        // Pack four buys product 1, so product indices do not follow button order.
        IapManager.Purchase(1);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", StatCode.TAB_PAY_COINS_27000, false);
    }
    public static void Show()
    {
        // Once product 2, which OnClickBigPack buys, is owned, the plain coins dialog replaces the
        // big-pack offer.
        string dialogName = IapManager.IsPurchased(2) ? "DialogCoins" : "DialogBigPack";
        GameObject dialogPrefab = DialogManager.Instance.LoadDialog(dialogName);
        var controller = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogCoinsController;
    }
}
