/*
 * Theme picker dialog. It fills a ScrollPicker with one ThemeItem per main theme from ThemeStore,
 * then marks and focuses the applied theme. Turning an item's toggle on applies that theme.
 * Clicking an item buys it with coins or downloads its resources, then applies it. Awake
 * subscribes to the coin, vip and owned_items prefs, and OnDestroy removes those listeners and the
 * ThemeStore refresh callback. Start shows the refresh button if the manifest has not come from
 * the network, builds the list, and then registers OnRefreshFinished, which rebuilds the list
 * after a refresh. The dialog slides in and out sideways, raising the events DialogManager uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogPickThemeController : DialogController
{
	/// <summary>
	/// List position of the theme that, for a non-VIP player who does not own it, shows a
	/// ButtonTrySubs button opening the subscription dialog.
	/// </summary>
	public const int SUBS_REWARD_INDEX = 1;

	LayoutGroup layoutGroup;
	ToggleGroup toggleGroup;
	[HideInInspector] public Game game;

	[SerializeField] GameObject buttonRefresh;
	[SerializeField] ScrollPicker scrollPicker;
	[SerializeField] Text textOwnedCoin;
	[SerializeField] GameObject optionPrefab;

	/// <summary>
	/// Non-null while a slide runs; the open-dialog click handlers ignore clicks until it clears.
	/// </summary>
	ActionRun animate;
	/// <summary>
	/// Blocks repeat refresh requests until OnRefreshFinished runs or the 5-second timeout resets
	/// it.
	/// </summary>
	bool isRefreshing;

	const int noneSelectedIndex = -1;
	int selectedIndex = noneSelectedIndex;
	/// <summary>
	/// Theme id to item GameObject, rebuilt with the picker. Ids must be unique, since
	/// Dictionary.Add throws on a repeat.
	/// </summary>
	Dictionary<int, GameObject> itemsAll  = new Dictionary<int, GameObject>();

	//================================================================

	protected override void Awake()
	{
		base.Awake();

		textOwnedCoin.text = Prefs.Instance.GetInt("coin").ToString();
		Prefs.Instance.AddOnValueChangeListener("coin", OnOwnedCoinsChange);

		BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogShown);

		Prefs.Instance.AddOnValueChangeListener("vip", OnVipChange);
		Prefs.Instance.AddOnValueChangeListener("owned_items", OnOwnItemChange);
	}

	protected override void OnDestroy()
	{
		Prefs.Instance.RemoveOnValueChangeListener("coin", OnOwnedCoinsChange);
		Prefs.Instance.RemoveOnValueChangeListener("vip", OnVipChange);
		Prefs.Instance.RemoveOnValueChangeListener("owned_items", OnOwnItemChange);

		BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogHide);
		ThemeStore.Instance.UnregisterRefreshCallback(ThemeConfigType.MainTheme, OnRefreshFinished);

		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();
		if(!HasDownloadedManifest())
		{
			ShowNoConnection();
		}
		UpdateOptionsPanel();
		ThemeStore.Instance.RegisterRefreshCallback(ThemeConfigType.MainTheme, OnRefreshFinished);
	}

	bool HasDownloadedManifest()
	{
		return GetResourceData().hasLoadNetData;
	}

	void Update()
	{
		// Drops the picker highlight whenever the common theme becomes active, including when it
		// is switched on from outside this dialog.
		if (GameTheme.instance.IsUseCommonTheme() && selectedIndex != noneSelectedIndex)
		{
			scrollPicker.DeselectIndex(selectedIndex);
			selectedIndex = noneSelectedIndex;
		}
	}

	void ShowNoConnection()
	{
		buttonRefresh.SetActive(true);
	}

	void UpdateOptionsPanel()
	{
		scrollPicker.RemoveAllChildren();

		//unpack
		List<ThemeBean> themeBeans = GetThemesList();

		int configId = GameTheme.instance.GetAppliedIDint(ThemeConfigType.MainTheme);

        List<ScrollPicker.ScrollPickItem> themes = new List<ScrollPicker.ScrollPickItem>();

		itemsAll.Clear();
		selectedIndex = noneSelectedIndex;

		int index = 0;
		for(int i = 0; i < themeBeans.Count; i++)
		{
			ScrollPicker.ScrollPickItem themeScript = CreateThemeOption(index, configId, themeBeans[i]).GetComponent<ScrollPicker.ScrollPickItem>();
            themes.Add(themeScript);
            itemsAll.Add(themeBeans[i].id, themeScript.gameObject);

			// A theme counts as applied when its id, or its id minus THEME_VERSION_DIS, equals the
			// applied config id.
			if((themeBeans[i].id == configId) || ((themeBeans[i].id - ResConfig.THEME_VERSION_DIS) == configId))
            {
                selectedIndex = index;
            }
            index++;
		}

        scrollPicker.AddAllChildren(themes);

        if (GameTheme.instance.IsUseCommonTheme())
        {
            selectedIndex = noneSelectedIndex;
        }

		// Focus rule: a found, non-default applied theme is focused. Otherwise the second item is
		// focused when there are at least two. Example: three themes with the common theme in use
		// gives selectedIndex -1 and focus on index 1.
		if (selectedIndex >= 0) {
			if (themeBeans[selectedIndex].id != GameTheme.DEFAULT_THEME_ID) {
				scrollPicker.FocusIndex (selectedIndex);
			} else {
				//当使用common theme时 selectedIndex会==0 这样会让 登入界面和游戏内界面 闪现common theme的过程 
				scrollPicker.FocusIndex (themeBeans.Count > 1 ? 1 : selectedIndex);
			}
		} else {
			scrollPicker.FocusIndex(themeBeans.Count > 1 ? 1 : 0);
		}
	}


	List<ThemeBean> GetThemesList()
	{
		return GetResourceData().allList;
	}

	protected override void AnimateShow()
	{
		Vector3 target = transform.position;
		RectTransform rectTransform = GetComponent<RectTransform>();
		float width = rectTransform.rect.width;

		// Shifting both offsets right by the rect's width starts the panel one width off to the
		// right. The move then returns it to target over 0.25 s.
		rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x + width, rectTransform.offsetMin.y);
		rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x + width, rectTransform.offsetMax.y);

		animate = new ActionRunMoveTo(this, transform, target, 0.25f);
		animate.doneCallback = delegate(ActionRun action)
		{
			animate = null;
			OnDialogEventImpl(DialogController.EventType.AnimateShowFinish);
		};
		animate.Run();
		OnDialogEventImpl(DialogController.EventType.AnimateShowStart);
	}

	protected override void AnimateDismiss()
	{
		Vector3 start = transform.position;
		RectTransform rectTransform = GetComponent<RectTransform>();
		float width = rectTransform.rect.width;

		Canvas canvas = GetComponentInParent<Canvas>();
		// Width is divided by the canvas's referencePixelsPerUnit to turn the rect width into the
		// world-space x distance of the slide.
		Vector3 end = new Vector3(start.x + width / canvas.referencePixelsPerUnit, start.y, start.z);

		animate = new ActionRunMoveTo(this, transform, end, 0.25f);
		animate.doneCallback = delegate(ActionRun action)
		{
			animate = null;
			OnDialogEventImpl(DialogController.EventType.AnimateDismissFinish);
		};

		// Raised before the slide starts, so DialogManager drops this dialog from its list and
		// uncovers dialogs below while it moves. The done callback's DismissFinish leads to its
		// destruction.
		OnDialogEventImpl(DialogController.EventType.AnimateDismissStart);
		animate.Run();
	}

	//=======================================================

	public void OnClickRefresh()
	{
		if (!isRefreshing)
		{
			if (AppUtils.IsNetworkConnected())
			{
				ThemeStore.Instance.RequestRefresh(ThemeConfigType.MainTheme);
				isRefreshing = true;
				// Started by name so OnRefreshFinished can cancel it with StopCoroutine by the
				// same name.
				StartCoroutine("ResetRefreshStateInSecs", 5.0f);
				buttonRefresh.GetComponent<Animator>().Play("RefreshSpin");
			}
			else
			{
				AppUtils.SendHostMessage(4103, 0, 0, "No network, connect your device to 3G or Wi-Fi");
			}
			// The analytics upload runs on every unblocked click, connected or not.
			AppUtils.Upload101WithEntrance("solitaire_theme_refresh", string.Empty, "1");
		}
	}

	IEnumerator ResetRefreshStateInSecs(float secs)
	{
		yield return new WaitForSeconds(secs);
		isRefreshing = false;
		buttonRefresh.GetComponent<Animator>().Play("Normal");
	}

	/// <summary>
	/// A null result plays Normal and reports failure. Otherwise the button plays MoveUp and the
	/// list is rebuilt.
	/// </summary>
	void OnRefreshFinished()
	{
		StopCoroutine("ResetRefreshStateInSecs");
		isRefreshing = false;
		ThemeBeanResult data = GetResourceData();
		if (data != null)
		{
			buttonRefresh.GetComponent<Animator>().Play("MoveUp");
			UpdateOptionsPanel();
		}
		else
		{
			buttonRefresh.GetComponent<Animator>().Play("Normal");
			AppUtils.SendHostMessage(4103, 0, 0, "Connection failed, please try again later.");
		}
	}

	public void OnClickButtonBackdrop()
	{
		if (animate == null)
		{
			GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogPickBackdrop");
			DialogManager.Instance.ShowDialog(dialogPrefab);

			// Opening a sub-picker zeroes its unseen-new count, saves it, and publishes the change
			// for listeners of that key.
			Prefs.Instance.SetInt("unseen_new_backdrop_count", 0);
			Prefs.Instance.Save();

			Notification.Publisher.Instance.Publish("unseen_backdrop_change", null);
		}
	}

	public void OnClickButtonCardBack()
	{
		if (animate == null)
		{
			GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogPickCardBack");
			DialogManager.Instance.ShowDialog(dialogPrefab);

			Prefs.Instance.SetInt("unseen_new_cardback_count", 0);
			Prefs.Instance.Save();

			Notification.Publisher.Instance.Publish("unseen_cardback_change", null);
		}
	}

	public void OnClickButtonCardFace()
	{
		if (animate == null)
		{
			GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogPickCardFace");
			DialogManager.Instance.ShowDialog(dialogPrefab);

			Prefs.Instance.SetInt("unseen_new_cardface_count", 0);
			Prefs.Instance.Save();

			Notification.Publisher.Instance.Publish("unseen_cardface_change", null);
		}
	}

	public void OnClickCoins()
	{
		if (animate == null)
		{
			DialogCoinsController.Show();
			AppUtils.Upload101WithEntrance("solitaire_coin", string.Empty, "1");
		}
	}

	GameObject CreateThemeOption(int index, int currentConfigID , ThemeBean item)
	{
		
		GameObject prefab = Resources.Load<GameObject>("Prefabs/ThemeItem");
		prefab.GetComponent<ThemeItem>().bean = item;
		

		GameObject go = GameObject.Instantiate(prefab, scrollPicker.content.transform);
		ThemeItem itemScript = go.GetComponent<ThemeItem>();
		int ownedAmount = OwnedItems.GetInstance().GetOwnedCount(item.id);
		itemScript.owned = ownedAmount > 0;

		bool isCurrent = (item.id == currentConfigID || item.id - ResConfig.THEME_VERSION_DIS == currentConfigID) && !GameTheme.instance.IsUseCommonTheme();
		if (isCurrent)
		{
			// The toggle is set before its listener is added, so marking the current theme here
			// does not re-apply it.
			itemScript.toggle.isOn = true;
		}

		itemScript.button.onClick.AddListener(() =>
			{
				OnClickThemeOption(index, itemScript);
			});

		itemScript.toggle.onValueChanged.AddListener( (bool isOn) =>
			{
				OnToggleThemeOption(index, isOn, go.GetComponent<ThemeItem>());
			});

		// A zero vip pref with no owned copy of the theme at SUBS_REWARD_INDEX is what shows the
		// try-subscription button. It records the theme id in IapManager.subsRewardThemeId before
		// stat entry 3 is logged.
		if (index == SUBS_REWARD_INDEX && ownedAmount == 0 && Prefs.Instance.GetInt("vip") == 0)
		{
			Button tryButton = go.transform.Find("ButtonTrySubs").GetComponent<Button>();
			tryButton.onClick.AddListener(() =>
				{
					GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogSubscription");
					DialogSubscriptionController dialog = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogSubscriptionController;
					IapManager.subsRewardThemeId = item.id;
					dialog.statEntry= "3";
					AppUtils.Upload103("solitaire_subscription_show", string.Empty, "3", 2);
				});
			tryButton.gameObject.SetActive(true);
		}

        return go;
	}

	void OnToggleThemeOption(int index, bool isOn, ThemeItem opt)
	{
		// Only turning a toggle on acts. The id is passed to ChangeConfig as a string.
		if(isOn)
		{
			if (selectedIndex != noneSelectedIndex)
			{
				Debug.Log ("selectedIndex = " + selectedIndex);
            }
			var bean = opt.bean;
			selectedIndex = index;
			scrollPicker.SelectIndex(selectedIndex);
			scrollPicker.ScrollToItem(selectedIndex);
			print ("use theme === "+bean.id);

			GameTheme.instance.ChangeConfig(ThemeConfigType.MainTheme, bean.id + String.Empty);
			if (bean.tab > 0) {
				AppUtils.Upload101WithTab ("solitaire_theme_use", string.Empty, bean.tab);
			}
		}
	}

	void OnClickThemeOption(int index, ThemeItem opt)
	{
		if (opt.owned )
		{
			// Owned items act here only when resources are missing or need an update. Loaded owned
			// items are applied through their toggle. Unowned free items do nothing.
			if (!opt.resourceLoaded || opt.update) {
				Debug.Log (">>>Click 1");
				DownloadResourceAndUse (index, opt);
			}
		}
		else if (opt.bean.price > 0)
		{
			// purchase
			Debug.Log (">>>Click 2");
			PurchaseThemeOption(index, opt);
		}
	}

	void PurchaseThemeOption(int index, ThemeItem opt)
	{
		ThemeBean item = opt.bean;
		int ownedCoins = Prefs.Instance.GetInt("coin");
		
		// ConsumeCoins decides success. On failure nothing changes. On success ownership is saved
		// to prefs, then the theme is applied through its toggle or downloaded first.
		bool success = ResourceController.GetInstance().ConsumeCoins(item.price, RedeemReason.Unlock_Theme);
		if (success) {
			OwnedItems.GetInstance().SetOwnedCount(opt.bean.id, 1);
			OwnedItems.GetInstance().OutputToPrefs();
			Prefs.Instance.Save();
			opt.owned = true;
			if (item.tab > 0) {
				AppUtils.Upload101WithTab("solitaire_theme_unlock", string.Empty, item.tab);
			}
			AppUtils.UACTrackEvent ("solitaire_theme_unlock");

			if (opt.resourceLoaded) {
				opt.toggle.isOn = true;
			} else {
				DownloadResourceAndUse (index, opt);
			}
		}
	}

	void DownloadResourceAndUse (int index, ThemeItem opt)
	{
		if (AppUtils.IsNetworkConnected ()) {
			Debug.Log (">>>Connected");
			GameObject dialogPrefab = DialogManager.Instance.LoadDialog ("DialogDownloadProgress");
			WeakReference progressDialog = new WeakReference (DialogManager.Instance.ShowDialog (dialogPrefab) as DialogDownloadProgressController);
			(progressDialog.Target as DialogDownloadProgressController).themeBean = opt.bean;
			(progressDialog.Target as DialogDownloadProgressController).onTaskComplete = delegate(DialogDownloadProgressController downloadController, WWWExecutor.Task task) {
				Debug.Log (">>>OnTaskComplete");
				// A Toggle does not fire onValueChanged when set to a value it already holds. The
				// explicit OnToggleThemeOption call therefore applies the theme even if the toggle
				// was already on.
				opt.toggle.isOn = true;
				opt.UpdateState ();
				OnToggleThemeOption (index, isOn: true, opt: opt);
			};
		} else {
			AppUtils.SendHostMessage (4103, 0, 0, "No network, connect your device to 3G or Wi-Fi");
		}
	}

	void OnOwnedCoinsChange(string key)
	{
		textOwnedCoin.text = Prefs.Instance.GetInt("coin").ToString();
	}

	public ThemeBeanResult GetResourceData()
	{
		return ThemeStore.Instance.GetResourceData (ThemeConfigType.MainTheme);
	}

	void OnVipChange(string key)
	{
		if (Prefs.Instance.GetInt("vip") > 0)
		{
			if (itemsAll.Count > SUBS_REWARD_INDEX)
			{
				// The button is found through the id of the themes list entry at
				// SUBS_REWARD_INDEX.
				itemsAll[GetThemesList()[SUBS_REWARD_INDEX].id].transform.Find("ButtonTrySubs").gameObject.SetActive(false);
			}
		}
	}

	void OnOwnItemChange(string key)
	{
		if (itemsAll.Count <= SUBS_REWARD_INDEX)
		{
			return;
		}
		// Marks that theme's item owned once OwnedItems reports a copy after owned_items changes.
		int themeId = GetThemesList()[SUBS_REWARD_INDEX].id;
		if (OwnedItems.GetInstance().GetOwnedCount(themeId) > 0)
		{
			itemsAll[themeId].GetComponent<ThemeItem>().owned = true;
		}
	}
}
