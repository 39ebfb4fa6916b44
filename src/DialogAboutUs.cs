/*
 * Fills in the dialog's version label and app icon on Start and destroys that icon texture when
 * the dialog is destroyed. Its button handlers either open the DialogRedeemCode dialog or send
 * host messages, several of them carrying one of the fixed URLs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAboutUs : DialogController
{
    #region KEY

    public const string URL_FACEBOOK = "https://social.example/solitaire-team";
    public const string URL_AD_CHOICE = "https://m.facebook.com/ads/audience_network/?_rdr";
    public const string URL_POLICY = "http://cdn.example/games/solitaire_privacy.html";
    public const string URL_TERMS_OF_SERVICE = "http://cdn.example/games/solitaire_service.html";
    #endregion

    [SerializeField]
    private Text m_versionMsg;
    [SerializeField]
    private RawImage appIcon;
    protected override void Start()
    {
        base.Start();
        var versionName = AppUtils.VERSION_NAME;
        var versionCode = AppUtils.VERSION_CODE;
        // With a version name of 1.2 and a code of 12, the label reads "V1.2 (12)".
        versionName = "V" + versionName + " (" + versionCode + ")";
        m_versionMsg.text = versionName;
        // The icon is requested at the RawImage's current size, with each side truncated to whole
        // pixels.
        appIcon.texture = AppUtils.ReadNativeImage("ic_launcher", (int) appIcon.rectTransform.sizeDelta.x,
            (int) appIcon.rectTransform.sizeDelta.y);
    }

    protected override void OnDestroy()
    {
        // The texture read in Start is destroyed along with the dialog; the check skips this when
        // ReadNativeImage returned none.
        if (appIcon.texture)
        {
            Destroy(appIcon.texture);
        }
        base.OnDestroy();
    }

    public void OnClickSupport()
    {
        // The support button loads the DialogRedeemCode dialog through DialogManager and shows it.
        var customerCenter = DialogManager.Instance.LoadDialog("DialogRedeemCode");
        DialogManager.Instance.ShowDialog(customerCenter);
    }

    public void OnClickFacebook()
    {
        // Message 4105 carries a URL; the Facebook, ad choice, policy and terms buttons differ
        // only in which URL they send.
        AppUtils.SendHostMessage(4105, 0, 0, URL_FACEBOOK);
    }

    public void OnClickGooglePlay()
    {
        // Message 4106 is sent with no URL argument.
        AppUtils.SendHostMessage(4106, 0, 0);
    }

    public void OnClickAdChoice()
    {
        AppUtils.SendHostMessage(4105, 0, 0, URL_AD_CHOICE);
    }

    public void OnClickPolicy()
    {
        AppUtils.SendHostMessage(4105, 0, 0, URL_POLICY);
    }

    public void OnClickTerms()
    {
        AppUtils.SendHostMessage(4105, 0, 0, URL_TERMS_OF_SERVICE);
    }
}
