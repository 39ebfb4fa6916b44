/*
 * Offers the sku in skuId either as a purchase or by a free route. Which text shows follows
 * hasPermission, applied in Awake and again on each set. Without permission, the free route only
 * sends a message to the host and a fail stat.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogTokenCoinPrompt : DialogController
{
    [SerializeField]
    private Text textContent;
    [SerializeField]
    private Text textNoPermission;
    public int skuId;
    private bool mHasPermission = true;

    public bool hasPermission
    {
        get
        {
            return this.mHasPermission;
        }
        set
        {
            this.mHasPermission = value;
            this.textContent.gameObject.SetActive(this.mHasPermission);
            this.textNoPermission.gameObject.SetActive(!this.mHasPermission);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        this.textContent.gameObject.SetActive(this.mHasPermission);
        this.textNoPermission.gameObject.SetActive(!this.mHasPermission);
    }

    public void SetPoints(int currentPoints, int extraPoints)
    {
        // The text's current content is the format string, with extraPoints in {0} and
        // currentPoints in {1}. A second call finds no placeholders and leaves the text unchanged.
        this.textContent.text = string.Format(this.textContent.text, extraPoints, currentPoints);
    }

    public void OnClickButtonBuy()
    {
        base.Dismiss();
        // The dialog is dismissed before the purchase starts.
        IapManager.Purchase(this.skuId);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", 2, false);
    }

    public void OnClickButtonGetFree()
    {
        if (!this.mHasPermission)
        {
            AppUtils.SendHostMessage(4103, 0, 0, "No permission to get GMAIL account, please enable it in Application Settings.");
            AppUtils.Upload101("solitaire_point_fail", string.Empty, "1", 1, true);
        }
        else
        {
            AppUtils.SendHostMessage(4014, this.skuId, 0);
            base.Dismiss();
            AppUtils.Upload101("solitaire_point_enter", string.Empty, "1", 1, true);
        }
    }
}
