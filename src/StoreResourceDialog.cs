/*
 * Shows the store for one theme kind as three grids, hot, new and all, each built from ThemeStore
 * data into StoreItem cells kept in a dictionary by theme id. One theme can appear in several
 * grids, so selecting, buying or finishing a download is applied to that id in all three
 * dictionaries. Without network data only the all grid and a no-connection panel are shown, and a
 * refresh rebuilds the grids when ThemeStore calls back. A click on a cell applies the theme
 * through GameTheme, buys it with coins or starts a download.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreResourceDialog : DialogController {
#pragma warning disable 649
    [SerializeField]
    private ScrollRect scrollView;
    [SerializeField]
    private Text textOwnedCoin;
    [SerializeField]
    private GameObject optionPrefab;
    [SerializeField]
    private GameObject tagHot;
    [SerializeField]
    private GameObject tagNew;
    [SerializeField]
    private GameObject tagAll;
    [SerializeField]
    private GameObject itemsHotContainer;
    [SerializeField]
    private GameObject itemsNewContainer;
    [SerializeField]
    private GameObject itemsAllContainer;
    [SerializeField]
    private GameObject panelNoConnection;

    [SerializeField]
    private ThemeConfigType itemType;
#pragma warning restore

    /// <summary>
    /// Non-null while the show or dismiss slide runs; coin clicks are ignored during that time.
    /// </summary>
    private ActionRun animate;
    /// <summary>
    /// isRefreshing and refreshTime together throttle refresh requests in OnClickRefresh.
    /// </summary>
    private bool isRefreshing = false;
    private float refreshTime = 0;
    /// <summary>
    /// Raised around toggle changes made by code so that OnToggleResourceOption ignores them and
    /// only user clicks apply a theme.
    /// </summary>
    private bool manuallyChangeToggle = false;
    /// <summary>
    /// Cells of each grid by theme id; an id present in several grids has a separate cell in each
    /// map.
    /// </summary>
    private Dictionary<int, GameObject> itemsHot = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> itemsNew = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> itemsAll = new Dictionary<int, GameObject>();

    protected override void Awake() {
        base.Awake();
        textOwnedCoin.text = Prefs.Instance.GetInt("coin").ToString();
        Prefs.Instance.AddOnValueChangeListener("coin", OnOwnedCoinsChange);
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogShown);
    }

    protected override void OnDestroy() {
        Prefs.Instance.RemoveOnValueChangeListener("coin", OnOwnedCoinsChange);
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogHide);
        // Pairs with the registration in Start.
        ThemeStore.Instance.UnregisterRefreshCallback(itemType, OnRefreshFinished);
        base.OnDestroy();
    }

    override protected void Start() {
        // Offline data has no hot or new lists to show, so only the all grid is built, next to the
        // no-connection panel.
        if (!HasDownloadedManifest()) {
            ShowNoConnection();
        } else {
            ShowAllItems();
        }
        base.Start();
        AppUtils.UACTrackEvent("solitaire_shop_enter");
        ThemeStore.Instance.RegisterRefreshCallback(itemType, OnRefreshFinished);
    }

    private bool HasDownloadedManifest() {
        return GetResourceData().hasLoadNetData;
    }

    private void ShowNoConnection() {
        UpdateHotNewAsNoConnection();
        UpdatePanelAll();
        scrollView.verticalNormalizedPosition = 1.0f;
    }

    private void ShowAllItems() {
        UpdatePanelHot();
        UpdatePanelNew();
        UpdatePanelAll();
        scrollView.verticalNormalizedPosition = 1.0f;
    }

    private void UpdateHotNewAsNoConnection() {
        tagHot.SetActive(false);
        tagNew.SetActive(false);
        itemsHotContainer.SetActive(false);
        itemsNewContainer.SetActive(false);
        panelNoConnection.SetActive(true);
    }

    /// <summary>
    /// Rebuilds one grid and returns its cells in list order. A null list leaves existing cells in
    /// place and returns an empty list, which makes the callers hide that section. Each cell is
    /// first deselected, the grid is padded to a full first row, and the applied theme is selected
    /// last.
    /// </summary>
    private List<GameObject> UpdatePanel(Transform parent, List<ThemeBean> dataList, Dictionary<int, GameObject> itemsDict) {
        List<GameObject> created = new List<GameObject>();
        if(dataList != null) {
            // 清空数据
            for (int i = 0; i < parent.transform.childCount; i++) {
                // Destroy takes effect at the end of the frame, so the children stay attached and
                // childCount does not shrink while this loop runs.
                GameObject.Destroy(parent.GetChild(i).gameObject);
            }
            itemsDict.Clear();
            // 创建新数据
            for (int i = 0; i < dataList.Count; i++) {
                // The map was just cleared, so this matches only an id repeated in dataList, which
                // then reuses the first cell.
                if(itemsDict.ContainsKey(dataList[i].id)) {
                    created.Add(itemsDict[dataList[i].id]);
                } else {
                    GameObject cell = CreateResourceOption(dataList[i], parent);
                    itemsDict.Add(dataList[i].id, cell);
                    created.Add(cell);
                }
                // Clears any selection and sets interactable on the cell; the applied theme is
                // selected after the loop.
                SelectItemOfId(dataList[i].id, false, itemsDict); // 这里不创建新数据
            }
        }
        // 挂接到GridLayoutGroup
        foreach(GameObject cell in created) {
            cell.transform.SetParent(parent);
        }
        // 修复最后一行
        GridLayoutGroup group = parent.GetComponent<GridLayoutGroup>();
        if (group != null && created.Count > 0) {
            float width = group.GetComponent<RectTransform>().rect.width;
            // 获取单个单元格
            float cellWidth = group.cellSize.x;
            // 每行可以容纳的单元格个数
            int capacity = Mathf.FloorToInt((width - (group.padding.left + group.padding.right) + group.spacing.x) / (cellWidth + group.spacing.x));
            // 不足一行时用空白填充到capacity
            for (int i = created.Count; i < capacity; i++) {
                GameObject imgPlace = new GameObject("Blank");
                RectTransform transform = imgPlace.AddComponent<RectTransform>();
                transform.anchorMin = new Vector2(0.5f, 0.5f);
                transform.anchorMax = new Vector2(0.5f, 0.5f);
                transform.offsetMin = new Vector2(0, 0);
                // The blank spans one cell size so it occupies a grid slot like a real cell.
                transform.offsetMax = group.cellSize;
                imgPlace.transform.SetParent(group.transform);
            }
        }
        // 将当前选中项的ID高亮
        SelectItemOfId(int.Parse(GameTheme.instance.GetAppliedID(itemType)), true, itemsDict);
        return created;
    }

    private void UpdatePanelAll() {
        List<ThemeBean> allDataList = GetResourceData().allList;
        UpdatePanel(itemsAllContainer.transform, allDataList, itemsAll);
    }

    private void UpdatePanelHot() {
        // Reached only with network data, so the no-connection panel from an offline start is
        // hidden.
        panelNoConnection.SetActive(false);
        List<ThemeBean> hotDataList = GetResourceData().hotList;
        string msg = "itemType = " + itemType + "UpdatePanelHot ";
        if (hotDataList != null)
        {
            foreach (ThemeBean hotBean in hotDataList)
            {
                msg += "\n id = " + hotBean.id;

            }
        }
        Debug.Log(msg);
        int count = UpdatePanel(itemsHotContainer.transform, hotDataList, itemsHot).Count;
        // An empty or missing hot list hides both the section and its tag.
        tagHot.SetActive(count > 0);
        itemsHotContainer.SetActive(count > 0);
    }

    private void UpdatePanelNew() {
        tagNew.SetActive(true);
        List<ThemeBean> newDataList = GetResourceData().newList;
        int count = UpdatePanel(itemsNewContainer.transform, newDataList, itemsNew).Count;
        tagNew.SetActive(count > 0);
        itemsNewContainer.SetActive(count > 0);
    }

    /// <remarks>
    /// 保留了5秒钟判断
    /// </remarks>
    public void OnClickRefresh() {
        // A request is allowed when none is pending, or when the last one is at least 5 seconds
        // old even if its callback never came. Request at 100 s: clicks at 103 s are ignored, at
        // 105 s accepted.
        if (isRefreshing == false || refreshTime + 5.0f <= Time.realtimeSinceStartup) {
            if (AppUtils.IsNetworkConnected()) {
                ThemeStore.Instance.RequestRefresh(itemType);
                isRefreshing = true;
                refreshTime = Time.realtimeSinceStartup;
            } else {
                AppUtils.SendHostMessage(4103, 0, 0, "No network, connect your device to 3G or Wi-Fi");
            }
            // Sent for every accepted click, also when offline.
            AppUtils.Upload101WithEntrance("solitaire_theme_refresh", string.Empty, "1");
        }
    }

    private void OnRefreshFinished() {
        isRefreshing = false;
        ThemeBeanResult data = GetResourceData();
        if(data != null) {
            // Rebuilds hot, new and all, which also hides the no-connection panel through
            // UpdatePanelHot.
            ShowAllItems();
        } else {
            AppUtils.SendHostMessage(4103, 0, 0, "Connection failed, please try again later.");
        }
    }

    public void OnClickCoins() {
        // Ignored while the show or dismiss slide runs.
        if(animate == null) {
            DialogCoinsController.Show();
            AppUtils.Upload101WithEntrance("solitaire_coin", string.Empty, "1");
        }
    }

    #region CreateResourceOption系列代码

    private GameObject CreateResourceOption(ThemeBean bean, Transform parent) {
        StoreItem opt = StoreItem.Create(optionPrefab, parent, bean);
        // Set before owned and before the listeners exist, so no theme is applied here; selection
        // comes later from SelectItemOfId.
        opt.toggle.isOn = false;
        // The owned setter refreshes the cell right away, before its Start.
        opt.owned = OwnedItems.GetInstance().GetOwnedCount(bean.id) > 0;
        opt.toggle.onValueChanged.AddListener((bool isOn) => {
            OnToggleResourceOption(bean, isOn, opt);
        });
        opt.button.onClick.AddListener(() => {
            OnClickResourceOption(bean, opt);
        });
        return opt.gameObject;
    }

    private void CheckItemResrouceOfId(int id, Dictionary<int, GameObject> itemsDict) {
        GameObject cur = null;
        if (itemsDict.TryGetValue(id, out cur)) {
            StoreItem opt = cur.GetComponent<StoreItem>();
            opt.CheckResourceAsset();
        }
    }

    private void SetOwnItemOfId(int id, Dictionary<int, GameObject> itemsDict) {
        GameObject cur = null;
        if (itemsDict.TryGetValue(id, out cur)) {
            StoreItem opt = cur.GetComponent<StoreItem>();
            opt.owned = true;
        }
    }

    private void SelectItemOfId(int id, bool value, Dictionary<int, GameObject> itemsDict) {
        Debug.Log("SelectedItemOfId -> pass id  = " + id + " item type = " + itemType + " ThemeConfig id = " + GameTheme.instance.GetAppliedID(itemType));
        GameObject cur = null;
        if (itemsDict.TryGetValue(id, out cur)) {
            // Setting isOn raises onValueChanged; the flag makes the dialog's handler skip it,
            // while the item's own listener still runs.
            Toggle toggler = cur.GetComponent<StoreItem>().toggle;
            manuallyChangeToggle = true;
            toggler.isOn = value;
            manuallyChangeToggle = false;
            bool belongToIdValid = !value;
            bool belongToOwned = cur.GetComponent<StoreItem>().owned;
            // Same rule as StoreItem.UpdateSelectables: a selected cell is never interactable, an
            // owned, downloaded, unselected one is.
            toggler.interactable = belongToOwned && belongToIdValid && cur.GetComponent<StoreItem>().resourceLoaded;
        }
    }

    /// <summary>
    /// 点击使用的时候如果没有下载资源那么下载资源并使用
    /// </summary>
    /// <param name="bean">The 主题数据对象</param>
    private void DownloadResourceAndUse(ThemeBean bean) {
        if (AppUtils.IsNetworkConnected()) {
            GameObject prefab = DialogManager.Instance.LoadDialog("DialogDownloadProgress");
            // The completion callback applies the theme and rechecks the cell in every grid, since
            // resourceLoaded now finds the bundle file.
            WeakReference wrRef = new WeakReference(DialogManager.Instance.ShowDialog(prefab) as DialogDownloadProgressController);
            (wrRef.Target as DialogDownloadProgressController).themeBean = bean;
            (wrRef.Target as DialogDownloadProgressController).onTaskComplete = (dialogController, task) => {
                // opt is not used by the handler, so null is passed.
                OnToggleResourceOption(bean, true, null);
                CheckItemResrouceOfId(bean.id, itemsAll);
                CheckItemResrouceOfId(bean.id, itemsHot);
                CheckItemResrouceOfId(bean.id, itemsNew);
            };
        } else {
            AppUtils.SendHostMessage(4103, 0, 0, "No network, connect your device to 3G or Wi-Fi");
        }
    }

    private void OnToggleResourceOption(ThemeBean bean, bool isOn, StoreItem opt) {
        if (manuallyChangeToggle == true) {
            return;
        }
        if (isOn) {
            // Read before ChangeConfig, so it still names the previously applied theme, which is
            // deselected everywhere before the new one is selected. If both ids match, the later
            // true calls win.
            int currentID = int.Parse(GameTheme.instance.GetAppliedID(itemType));
            SelectItemOfId(currentID, false, itemsHot);
            SelectItemOfId(currentID, false, itemsNew);
            SelectItemOfId(currentID, false, itemsAll);
            SelectItemOfId(bean.id, true, itemsHot);
            SelectItemOfId(bean.id, true, itemsNew);
            SelectItemOfId(bean.id, true, itemsAll);
            string msg_101_key = string.Empty;
            // Any other kind gets no key, and the upload below is skipped.
            switch (itemType) {
                case ThemeConfigType.Backdrop:
                msg_101_key = "solitaire_background_use";
                break;
                case ThemeConfigType.CardBack:
                msg_101_key = "solitaire_cardback_use";
                break;
                case ThemeConfigType.CardFace:
                msg_101_key = "solitaire_cardface_use";
                break;
            }
            GameTheme.instance.ChangeConfig(itemType, bean.id + string.Empty);
            if(!string.IsNullOrEmpty(msg_101_key)) {
                AppUtils.Upload101WithTab(msg_101_key, string.Empty, bean.tab);
            }
        }
    }

    private void OnClickResourceOption(ThemeBean bean, StoreItem opt) {
        // The button is live only when the toggle is not, so an owned cell here is either
        // undownloaded, which starts a download, or already selected, which does nothing. Unowned
        // free items, unlocked by wins, also do nothing here.
        if (opt.owned) {
            if(!opt.resourceLoaded) {
                DownloadResourceAndUse(bean);
            }
        } else if (bean.price > 0) {
            PurchaseResourceOption(bean, opt);
        }
    }

    private void PurchaseResourceOption(ThemeBean bean, StoreItem opt) {
        // False means the coins were not spent, and nothing else happens.
        bool purchaseSucceed = ResourceController.GetInstance().ConsumeCoins(bean.price, StatCode.GetTab(itemType));
        if(purchaseSucceed) {
            // Ownership is stored and saved to prefs at once, before any download starts.
            OwnedItems.GetInstance().SetOwnedCount(bean.id, 1);
            OwnedItems.GetInstance().OutputToPrefs();
            Prefs.Instance.Save();

            // Marks the cell owned in every grid; each setter refreshes its own cell.
            SetOwnItemOfId(bean.id, itemsHot);
            SetOwnItemOfId(bean.id, itemsNew);
            SetOwnItemOfId(bean.id, itemsAll);
            string msg_101_key = string.Empty;
            switch (itemType) {
                case ThemeConfigType.Backdrop:
                msg_101_key = "solitaire_background_unlock";
                break;
                case ThemeConfigType.CardBack:
                msg_101_key = "solitaire_cardback_unlock";
                break;
                case ThemeConfigType.CardFace:
                msg_101_key = "solitaire_cardface_unlock";
                break;
                default:
                break;
            }
            if(!string.IsNullOrEmpty(msg_101_key)) {
                AppUtils.Upload101(msg_101_key, string.Empty, "1", bean.tab, true);
            }
            // Only backdrops send this extra event.
            if(itemType == ThemeConfigType.Backdrop) {
                AppUtils.UACTrackEvent("solitaire_background_unlock");
            }
            // 从这里看到就算没有下载资源也会购买成功
            if (opt.resourceLoaded) {
                OnToggleResourceOption(bean, true, null);
            } else {
                DownloadResourceAndUse(bean);
            }
        }
    }

    #endregion

#pragma warning disable 649
    void OnOwnedCoinsChange(string key) {
        textOwnedCoin.text = Prefs.Instance.GetInt("coin").ToString();
    }
#pragma warning restore

    #region implement DialogController Start
    protected override void AnimateShow() {
        // The current position is where the slide ends; the rect is shifted right by its own width
        // and moved back over 0.25 s.
        Vector3 toPos = transform.position;
        RectTransform trans = GetComponent<RectTransform>();
        float width = trans.rect.width;
        trans.offsetMin = new Vector2(trans.offsetMin.x + width, trans.offsetMin.y);
        trans.offsetMax = new Vector2(trans.offsetMax.x + width, trans.offsetMax.y);

        animate = new ActionRunMoveTo(this, transform, toPos, 0.25f);
        // Clearing animate re-enables coin clicks.
        animate.doneCallback = (ActionRun action) => {
            animate = null;
            OnDialogEventImpl(EventType.AnimateShowFinish);
        };
        animate.Run();
    }

    protected override void AnimateDismiss() {
        RectTransform trans = GetComponent<RectTransform>();
        float width = trans.rect.width;
        Canvas canvas = GetComponentInParent<Canvas>();
        // The rect width divided by the canvas's reference pixels per unit gives the shift in
        // position units, e.g. 1080 / 100 = 10.8 to the right.
        Vector3 toPos = new Vector3(transform.position.x + width / canvas.referencePixelsPerUnit, transform.position.y, transform.position.z);
        animate = new ActionRunMoveTo(this, transform, toPos, 0.25f);
        animate.doneCallback = (ActionRun action) => {
            animate = null;
            OnDialogEventImpl(EventType.AnimateDismissFinish);
        };
        // Raised before the move starts; AnimateDismissFinish follows in the done callback.
        OnDialogEventImpl(EventType.AnimateDismissStart);
        animate.Run();
    }
    #endregion

    #region implement logic layer
    /// <summary>
    /// May return null; OnRefreshFinished checks for that, while the other callers read it
    /// directly.
    /// </summary>
    public ThemeBeanResult GetResourceData() {
        return ThemeStore.Instance.GetResourceData(itemType);
    }
    #endregion
}
