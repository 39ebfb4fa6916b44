/*
 * Drives one store cell for a ThemeBean: it shows the coin price or win requirement, an owned,
 * download or lock marker, and a thumbnail fetched from ThemeThumbLoader. The owning dialog sets
 * owned and listens to the toggle and button. The toggle is usable only for an owned, downloaded,
 * unselected theme, and the button takes every other click. Setting owned, toggle changes,
 * thumbnail arrival and resource checks all rerun UpdateSelectables and then UpdateState, so
 * controls and labels stay consistent.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour, Observer {

    [HideInInspector]
    public ThemeBean bean;
	private bool _owned;
    public bool owned {
        get {
            return _owned;
        }
        set {
            _owned = value;
            // The setter can run right after Create, before Start, so it refreshes the cell itself
            // instead of relying on the toggle listener added in Start.
            UpdateSelectables(toggle.isOn);
            UpdateState();
        }
    }

#pragma warning disable 649

    [SerializeField]
    private Button _button;
    [SerializeField]
    private Toggle _toggle;
    public Toggle toggle {
        get {
            return _toggle;
        }
    }
    public Button button {
        get {
            return _button;
        }
    }
    [SerializeField]
    private GameObject labelOwned;
    [SerializeField]
    private GameObject labelCoinPrice;
    [SerializeField]
    private GameObject labelWinCount;
    [SerializeField]
    private GameObject labelDownload;
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("preview")]
    private GameObject defaultPreview;
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("imageBackground")]
    private RawImage preview;
    [SerializeField]
    private Image imageLock;
    private bool _previewLoaded = false;
    /// <summary>
    /// True when the current preview texture was handed to this item to destroy; it is freed when
    /// replaced and in OnDestroy.
    /// </summary>
    private bool needDestroy = false;

    public ThemeConfigType itemType;

    public bool resourceLoaded {
        get {
            if(bean.bundleType == ThemeParser.BUNDLE_TYPE_LOCAL) {
                // 内置的总是认为已下载
                return true;
            } else {
                // Checked on disk at every read, so a download that finishes later is seen without
                // any flag being updated.
                return File.Exists(ThemePathUtils.GetBundlePath(bean.id.ToString(), false));
            }
        }
    }

    private LoadTextureTask loadTask;

#pragma warning restore

    public static StoreItem Create(GameObject prefab, Transform parent, ThemeBean bean) {
        // Awake runs inside Instantiate and reads bean, so the bean is put on the prefab first;
        // setting it on the returned clone would be too late. The prefab keeps the last bean
        // assigned.
        prefab.GetComponent<StoreItem>().bean = bean;
        GameObject cell = GameObject.Instantiate(prefab, parent);
        return cell.GetComponent<StoreItem>();
    }

    void Awake() {
        ThemeThumbLoader.instance.AddObserver(this);
        // 解锁价格判断
        if (bean.price > 0) {
            labelCoinPrice.transform.Find("Text").GetComponent<Text>().text = bean.price + string.Empty;
            labelCoinPrice.gameObject.SetActive(true);
            // Red marks a price above the current coin balance; the coin listener below keeps this
            // colour current.
            labelCoinPrice.transform.Find("Text").GetComponent<Text>().color = IsAffordable() ? Color.white : Color.red;
            Prefs.Instance.AddOnValueChangeListener("coin", OnOwnedCoinsChange);
        } else {
            // With 3 wins and a requirement of 10 this reads "Win 3/10".
            labelWinCount.transform.Find("Text").GetComponent<Text>().text = string.Format("Win {0}/{1}", Prefs.Instance.GetInt("win_count"), bean.winCount + string.Empty);
            labelWinCount.gameObject.SetActive(true);
        }
    }

    void Start() {
        // 加载ICON图片
        loadTask = ThemeThumbLoader.instance.GetThumbTexture(bean, itemType, OnThumbnailCreated);
        // 事件监听
        toggle.onValueChanged.AddListener((bool isOn) => {
            UpdateSelectables(isOn);
            UpdateState();
        });
        UpdateSelectables(toggle.isOn);
        UpdateState();
    }

    void OnDestroy() {
        ThemeThumbLoader.instance.DeleteObserver(this);
        if (loadTask != null) {
            loadTask.RemoveCallBack();
        }
        // Mirrors Awake, which subscribes only for priced items.
        if (bean.price > 0) {
            Prefs.Instance.RemoveOnValueChangeListener("coin", OnOwnedCoinsChange);
        }
        if(needDestroy) {
            GameObject.Destroy(preview.texture);
        }
    }

    bool IsAffordable() {
        return Prefs.Instance.GetInt("coin") >= bean.price;
    }

    private void UpdateSelectables(bool isOn) {
        // Owned, downloaded and not selected gives a usable toggle and a dead button; an unowned,
        // undownloaded or currently selected item gets the reverse, so those clicks go through the
        // button.
        toggle.interactable = owned && !isOn && resourceLoaded;
        toggle.GetComponent<CanvasGroup>().blocksRaycasts = toggle.interactable;
        button.interactable = !toggle.interactable; // 我们只用button.interactable判断是否可以使用
    }

    void OnOwnedCoinsChange(string key) {
        if(bean.price > 0) {
            labelCoinPrice.transform.Find("Text").GetComponent<Text>().color = IsAffordable() ? Color.white : Color.red;
        }
    }

    public void OnUpdate(Observable o, object arg) {
        if(o is ThemeThumbLoader) {
            int id = (int)arg;
            if (bean.id == id) {
                // Requests the thumbnail again when the loader reports a change for this item's
                // id.
                loadTask = ThemeThumbLoader.instance.GetThumbTexture(bean, itemType, OnThumbnailCreated);
            }
        }
    }

    /// <summary>
    /// 检查资源是否加载完毕，加载完毕一定会更新选项状态
    /// </summary>
    /// <returns></returns>
    public bool CheckResourceAsset() {
        bool loaded = resourceLoaded;
        if(loaded) {
            UpdateSelectables(toggle.isOn);
            UpdateState();
        }
        return loaded;
    }

    void OnThumbnailCreated(Texture2D tex, bool needDestroy) {
        defaultPreview.SetActive(false);
        preview.gameObject.SetActive(true);
        // Uses the previous flag before it is overwritten, so an earlier texture this item owned
        // is freed when replaced.
        if (this.needDestroy) {
            GameObject.Destroy(preview.texture);
        }
        preview.texture = tex;
        this.needDestroy = needDestroy;
        _previewLoaded = true;
        UpdateState();
    }

    private void UpdateState() {
        if (owned == true) {
            // An owned item shows the owned label once its bundle is on disk and the download
            // label until then.
            labelOwned.gameObject.SetActive(resourceLoaded);
            labelWinCount.gameObject.SetActive(false);
            labelCoinPrice.gameObject.SetActive(false);
            labelDownload.gameObject.SetActive(!resourceLoaded);
            imageLock.gameObject.SetActive(false);
        } else {
            labelOwned.gameObject.SetActive(false);
            labelWinCount.gameObject.SetActive(bean.winCount > 0);
            labelCoinPrice.gameObject.SetActive(bean.price > 0);
            labelDownload.gameObject.SetActive(false);
            // The lock appears only after a thumbnail has arrived, not over the default preview.
            imageLock.gameObject.SetActive(_previewLoaded);
        }
    }
}
