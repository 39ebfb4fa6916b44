/*
 * Presents subscription choices. Start sizes the agreement text to fit, preselects the last
 * selection button, routes agreement links to the host and listens for the vip pref. m_SelectedBtn
 * holds the selected button; clicks move it, and OnClickFreeTrial reads it to pick which purchase
 * to start and which stat label to send. The dialog closes itself once vip becomes positive, and
 * the listener added in Start is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogSubscriptionController : DialogController
{
    [SerializeField]
    private string m_UserAgreementLink;
    [SerializeField]
    private Button[] m_SelectionButtons;
    /// <summary>
    /// This is the one highlighted button. It is null only until Start selects the last one.
    /// </summary>
    private Button m_SelectedBtn;
    [SerializeField]
    private GameObject m_Close;
    [SerializeField]
    private LinkImageText m_AgreementText;
    [SerializeField]
    private RectTransform m_Content;
    [SerializeField]
    private string urlGoogleSupport;
    [SerializeField]
    private string urlTermsOfService;
    [SerializeField]
    private string urlPrivacyPolicy;
    public string statEntry;

    protected override void Start()
    {
        base.Start();
        // The text grows to its preferred height and the scroll content grows by the same amount.
        // For example, a preferred height of 300 over a current 200 gives extraHeight 100, which
        // adds 100 to the content.
        float extraHeight = this.m_AgreementText.preferredHeight - this.m_AgreementText.rectTransform.sizeDelta.y;
        this.m_AgreementText.rectTransform.sizeDelta = new Vector2(this.m_AgreementText.rectTransform.sizeDelta.x, this.m_AgreementText.preferredHeight);
        this.m_Content.sizeDelta = new Vector2(this.m_Content.sizeDelta.x, this.m_Content.sizeDelta.y + extraHeight);
        // This is paired with the removal in OnDestroy. The removal builds a new delegate for the
        // same method on this instance, which compares equal to this one.
        Prefs.Instance.AddOnValueChangeListener("vip", new System.Action<string>(this.OnVipLevelChanged));
        // The last button in the array starts selected.
        this.SelectButton(this.m_SelectionButtons[this.m_SelectionButtons.Length - 1]);
        this.m_AgreementText.onHrefClick.AddListener(delegate(string name)
        {
            // Each known link name sends its serialized URL to the host; any other name is
            // ignored.
            switch (name)
            {
                case "google_support":
                    AppUtils.SendHostMessage(4105, 0, 0, this.urlGoogleSupport);
                    break;
                case "terms_of_service":
                    AppUtils.SendHostMessage(4105, 0, 0, this.urlTermsOfService);
                    break;
                case "privacy_policy":
                    AppUtils.SendHostMessage(4105, 0, 0, this.urlPrivacyPolicy);
                    break;
            }
        });
        AppUtils.SendHostMessage(4019, 0, 0);
    }

    protected override void OnDestroy()
    {
        Prefs.Instance.RemoveOnValueChangeListener("vip", new System.Action<string>(this.OnVipLevelChanged));
        base.OnDestroy();
    }

    protected override void AnimateShow()
    {
        base.AnimateShow();
        // Banner events are injected after the base animation starts: on show here, and on dismiss
        // below.
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogShown);
    }

    protected override void AnimateDismiss()
    {
        base.AnimateDismiss();
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogHide);
    }

    private void OnVipLevelChanged(string key)
    {
        // Any vip value above 0 closes the dialog; 0 or less leaves it open.
        if (Prefs.Instance.GetInt(key) > 0)
        {
            base.Dismiss();
        }
    }

    public void OnClickSelectionButton()
    {
        // The clicked button is read from the event system's current selection, so this must run
        // from a button click. Clicking the button that is already selected does nothing.
        Button component = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        if (this.m_SelectedBtn != component)
        {
            this.SelectButton(component);
        }
    }

    private void SelectButton(Button button)
    {
        // The new button is highlighted first, then the previous one returns to Normal.
        button.GetComponent<Animator>().Play("Selected");
        if (this.m_SelectedBtn != null)
        {
            this.m_SelectedBtn.GetComponent<Animator>().Play("Normal");
        }
        this.m_SelectedBtn = button;
    }

    public void OnClickLink()
    {
        if (!string.IsNullOrEmpty(this.m_UserAgreementLink))
        {
            AppUtils.SendHostMessage(4105, 0, 0, this.m_UserAgreementLink);
        }
    }

    public void OnClickFreeTrial()
    {
        if (this.m_SelectedBtn != null)
        {
            string name = this.m_SelectedBtn.name;
            if (name != null)
            {
                // The selected button's name picks the purchase: Selection1, Selection2 and
                // Selection3 buy 7, 8 and 9 and report 1, 2 and 3. Any other name does nothing.
                if (!(name == "Selection1"))
                {
                    if (!(name == "Selection2"))
                    {
                        if (name == "Selection3")
                        {
                            IapManager.Purchase(9);
                            AppUtils.Upload103("solitaire_subscription_click", "3", this.statEntry, 2);
                        }
                    }
                    else
                    {
                        IapManager.Purchase(8);
                        AppUtils.Upload103("solitaire_subscription_click", "2", this.statEntry, 2);
                    }
                }
                else
                {
                    IapManager.Purchase(7);
                    AppUtils.Upload103("solitaire_subscription_click", "1", this.statEntry, 2);
                }
            }
        }
    }

    public override void OnClickClose()
    {
        base.OnClickClose();
        // The close stat is sent after the base close.
        AppUtils.Upload103("solitaire_subscription_close", string.Empty, string.Empty, 2);
    }
}
