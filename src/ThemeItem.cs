/*
 * Drives one theme entry in a scroll picker: it shows the thumbnail, the price and one of the
 * owned, download or update labels, and decides whether the toggle or the button takes input.
 * State is recomputed by UpdateSelectables and then UpdateState whenever ownership or the toggle
 * changes. The price colour follows the coin preference. Thumbnails arrive through
 * ThemeThumbLoader callbacks, and the item destroys the textures it is told it owns.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static ScrollPicker;
using System;

/// <summary> 主题item </summary>
public class ThemeItem : ScrollPickItem ,Observer{

    [SerializeField]
    private Toggle toggleWidget;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private GameObject labelCoinPrice;
    [SerializeField]
    private GameObject labelDownload;
    [SerializeField]
    private GameObject labelOwned;
    [SerializeField]
    private GameObject labelUpdate;
    [SerializeField]
    private GameObject defaultPreview;
    [SerializeField]
    private RawImage preview;
    [HideInInspector]
    public ThemeBean bean;
    public static int VERSION_NUMBER = 2;//下载参数，版本号
    private bool _owned,_update;
    private bool needDestroy;

    public override Toggle toggle {
        get { return toggleWidget; }
    }

    public Button button {
        get { return _button; }
    }

    /// <summary>
    /// The setter runs UpdateSelectables before UpdateState so that UpdateState can re-enable the
    /// button for an outdated theme after the inverse toggle rule turned it off.
    /// </summary>
    public bool owned {
        get { return _owned; }
        set {
            _owned = value;
            UpdateSelectables(toggle.isOn);
            UpdateState();//状态改变根据是否拥有修改状态
        }
    }

    /// <summary> 是否拥有此主题的资源（即 已下载好 or 无需下载的主题） </summary>
    public bool resourceLoaded {
        get {
            // Bundles of the local type need no download; any other theme counts as loaded only
            // when its bundle file exists at the path built from its id.
            if (bean.bundleType == ThemeParser.BUNDLE_TYPE_LOCAL) {
                return true;
            } else {
                Debug.Log(">>>Is ResourceLoaded:" + File.Exists(ThemePathUtils.GetBundlePath(bean.id.ToString(), false)));
                return File.Exists(ThemePathUtils.GetBundlePath(bean.id.ToString(), false));
            }
        }
    }

    public bool update {
        get { return _update; }
    }

    // Use this for initialization
    private void Awake() {
        // Both registrations are undone in OnDestroy, so the loader and the preferences stop
        // calling this item once it is destroyed.
        ThemeThumbLoader.instance.AddObserver(this);
        Prefs.Instance.AddOnValueChangeListener("coin", OnOwnedCoinsChange);
    }

    private void Start() {
        ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.MainTheme, OnThumbnailCreated);
        Text priceText = labelCoinPrice.transform.Find("Text").GetComponent<Text>();
        priceText.text = bean.price.ToString();
        priceText.color = IsAffordable() ? Color.white : Color.red;
        LayoutRebuilder.ForceRebuildLayoutImmediate(priceText.transform.parent.GetComponent<RectTransform>());

        toggle.onValueChanged.AddListener((bool isOn) => {
            Debug.Log(">>>ThemeItem onValueChanged");
            UpdateSelectables(isOn);
            UpdateState();
        });

        UpdateSelectables(toggle.isOn);
        UpdateState();
    }

    private void OnDestroy() {
        ThemeThumbLoader.instance.DeleteObserver(this);
        Prefs.Instance.RemoveOnValueChangeListener("coin", OnOwnedCoinsChange);
        if (needDestroy) {
            Destroy(preview.texture);
        }
    }

    public void OnUpdate(Observable o, object arg) {
        if (o is ThemeThumbLoader) {
            // The argument is taken as a theme id; only the item showing that theme asks for its
            // thumbnail again.
            Int32 id = (Int32)arg;
            if (bean.id == id) {
                ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.MainTheme, OnThumbnailCreated);
            }
        }
    }

    private bool IsAffordable() {
        return Prefs.Instance.GetInt("coin") >= bean.price;
    }

    private void UpdateSelectables(bool isOn) {
        // The toggle takes input only for an owned, downloaded theme that is not the current
        // selection, and the button gets the opposite; an unowned theme, for example, routes taps
        // to the button.
        toggle.interactable = owned && !isOn && resourceLoaded;
        //处于未 拥有（需购买）或已使用 时 屏蔽touch
        toggle.GetComponent<CanvasGroup>().blocksRaycasts = toggle.interactable;
        _button.interactable = !toggle.interactable;
    }

    private void OnOwnedCoinsChange(string key) {
        if (bean.price > 0) {
            Text priceText = labelCoinPrice.transform.Find("Text").GetComponent<Text>();
            priceText.color = IsAffordable() ? Color.white : Color.red;
        }
    }

    public void OnThumbnailCreated(Texture2D tex, bool needDestroy) {
        defaultPreview.SetActive(false);
        // The previous texture is destroyed only if the earlier callback marked it as owned; the
        // flag is then replaced, and OnDestroy uses it for the last texture.
        if (this.needDestroy) {
            Destroy(preview.texture);
        }
        this.needDestroy = needDestroy;
        preview.gameObject.SetActive(true);
        preview.texture = tex;
    }

    public void UpdateState() {
        Debug.Log(">>>UpdateState");
        _update = false;
        if (owned) {
            labelUpdate.SetActive(false);
            labelCoinPrice.SetActive(false);
            if (resourceLoaded) {
                // An owned, downloaded remote theme whose version is behind shows the update label
                // instead of owned, and its button is enabled whatever the toggle state.
                if (!IsNewVersion(bean.id) && bean.bundleType != ThemeParser.BUNDLE_TYPE_LOCAL) {//bundleType为1的为系统默认主题，不会更新
                    _update = true;
                    labelUpdate.SetActive(true);
                    labelOwned.SetActive(false);
                    _button.interactable = true;
                } else {
                    labelOwned.SetActive(true);
                }
                labelDownload.SetActive(false);
            } else {
                labelUpdate.SetActive(false);
                labelDownload.SetActive(true);//作为未下载提示--         
                labelOwned.SetActive(false);
            }
        } else {
            labelUpdate.SetActive(false);
            labelOwned.SetActive(false);
            labelCoinPrice.SetActive(bean.price > 0);
            labelDownload.SetActive(false);
        }

    }

    /// <summary> 判断 本地拥有的主题 是否是最新版本(对比ResCenter提供的theme_bean字段) </summary>
    private bool IsNewVersion(int id) {
        // The owned count for the id serves as the local version; for example 1 against a latest
        // version of 2 returns false, which makes UpdateState show the update label.
        Int32 curVersion = OwnedItems.GetInstance().GetOwnedCount(id);
        Int32 lastVersion = ResCenter.Instance.GetItemVersion(id);

        if (curVersion < lastVersion) {
            Debug.LogFormat(">>>{0}主题不是最新版本：{1}/{2}", id, curVersion, lastVersion);
            return false;
        } else {
            return true;
        }
    }
}
