/*
 * Builds the in-game menu dialog. Awake hides purchase-related entries and subscribes to purchase
 * and VIP changes, which OnDestroy unsubscribes. Start picks a header from the loaded menu ad's
 * native class, chooses between an activity view, the promotion and the subscription button, and
 * sets the mode buttons. Any change to what is visible sets needRebuild, and LateUpdate then
 * rebuilds the frame layout once. The buttons restart or change games, start purchases or open
 * other dialogs, passing game along.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogGameController : DialogController
{
	private const string TAG = "[DialogGameController]";

	/// <summary>
	/// UNKONW (0) is the initial value, and UpdateHeader returns early for it, leaving every header
	/// as authored.
	/// </summary>
	public const int HEADER_TYPE_UNKONW = 0;
	public const int HEADER_TYPE_NO_AD = 1;
	public const int HEADER_TYPE_FB = 2;
	public const int HEADER_TYPE_MOPUB = 3;
	/// <summary>
	/// Frame heights with and without an ad header; their difference of 321 is how much
	/// UpdateHeader shrinks the frame for NO_AD.
	/// </summary>
	private const int HEIGHT_FRAME_NO_AD = 1290;
	private const int HEIGHT_FRAME_AD = 1611;

	[HideInInspector]
	public Game game;
	[SerializeField]
	Graphic redDot;
	[SerializeField]
	private GameObject _mainFrame;
	[SerializeField]
	private GameObject _frame;
	[SerializeField]
	private GameObject _promotion;
	[SerializeField]
	private GameObject fbHeader;
	[SerializeField]
	private GameObject mopubHeader;
	[SerializeField]
	private GameObject normalHeader;
	
	public GameObject mWinningDeal;
	public GameObject mButtonClassic;
	public GameObject mButtonVegas;

	/// <summary>
	/// Several visibility changes in one frame still cost a single layout rebuild in LateUpdate.
	/// </summary>
	private bool needRebuild;
	private int mHeaderType = 0;

	/// <summary>
	/// Each set, even to the same value, runs UpdateHeader again.
	/// </summary>
	public int headerType{
		get { 
			return mHeaderType;
		}

		set {
			mHeaderType = value;
			UpdateHeader ();
		}
	}

	protected override void Awake ()
	{		
		base.Awake ();

		if(AdManager.GetInstance().IsAdRemoved()) {
			RemoveButtonRemoveAds();
		}

		// A vip pref above 0, or item 2 purchased, hides the promotion.
		if(Prefs.Instance.GetInt("vip") > 0 || IapManager.IsPurchased(2)) {
			Debug.Log(TAG + "BigPack is Purchased or is VIP");
			_promotion.SetActive(false);
		} else {
			Debug.Log(TAG + "BigPack is not Purchased");
		}
		IapManager.onPurchaseUpdateEvent += OnPurchaseUpdate;
		Prefs.Instance.AddOnValueChangeListener("vip", OnVipChanged);
	}

	protected override void Start ()
	{
		base.Start ();
		UpdateRedDot ();
		AdManager adManager = AdManager.GetInstance();
		// The native side is queried only when ads are neither removed nor evaded and a GameMenu
		// ad is loaded; every other path lands on NO_AD. The using declarations release the Java
		// references when the block ends.
		if (!adManager.IsAdRemoved() && !adManager.IsAdEvaded() && adManager.IsAdLoaded(AdManager.AdEntry.GameMenu)) {
			using AndroidJavaClass plugin = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			using AndroidJavaObject activity = plugin.GetStatic<AndroidJavaObject>("currentActivity");
			using AndroidJavaObject adObj = activity.Call<AndroidJavaObject>("getAdObject", AdManager.GetInstance().GetAdVmid(AdManager.AdEntry.GameMenu));
			print("adobj is null = " + (adObj == null));
			if (adObj != null) {
				// The canonical class name is matched by substring in order, so the first match
				// wins; the third substring maps to the same header as the first.
				string className = adObj.Call<AndroidJavaObject>("getClass").Call<string>("getCanonicalName");
				print("ad class name = " + className);
				if (className.Contains("facebook")) {
					headerType = HEADER_TYPE_FB;
				} else if (className.Contains("mopub")) {
					headerType = HEADER_TYPE_MOPUB;
				} else if (className.Contains("gms")) {
					headerType = HEADER_TYPE_FB;
				} else {
					headerType = HEADER_TYPE_NO_AD;
				}
			} else {
				headerType = HEADER_TYPE_NO_AD;
			}
		} else {
			headerType = HEADER_TYPE_NO_AD;
		}

		// All three activity checks must pass to insert the activity view into _frame. Otherwise
		// VIP users lose the subscription button and everyone else loses the promotion.
		if (Activity.isReady && Activity.isInValidTime && Activity.PrecheckGameMenu()) {
			GameObject activityView = Activity.LoadGameMenuAsset();
			_promotion.SetActive(false);
			RemoveButton("ButtonSubscription");
			Instantiate(activityView, _frame.transform);
		} else {
			bool isVip = Prefs.Instance.GetInt ("vip") > 0;
			if( isVip ) {
				RemoveButton("ButtonSubscription");
			} else {
				_promotion.SetActive(false);
			}
		}

		// Reports a promotion view only when the promotion is still active after the checks above.
		if(_promotion.activeSelf) {
			AppUtils.Upload101("solitaire_eventgift_show", string.Empty, string.Empty, 2, true);
		}

		// The winning deal and Vegas buttons need Vegas off and Normal mode; Classic shows only
		// while Vegas is on. With Vegas on, only Classic is visible.
		mWinningDeal.SetActive (!Prefs.Instance.GetBool ("vegas") && game.mode == Game.Mode.Normal);
		mButtonClassic.SetActive (Prefs.Instance.GetBool("vegas"));
		mButtonVegas.SetActive (!Prefs.Instance.GetBool ("vegas") && game.mode == Game.Mode.Normal);

		// The rebuild waits for LateUpdate, after the header and the buttons above have changed.
		needRebuild = true;
	}

	void LateUpdate() {
		if (needRebuild) {
			LayoutRebuilder.ForceRebuildLayoutImmediate (_frame.GetComponent<RectTransform> ());
			needRebuild = false;
		}
	}

	protected override void OnDestroy ()
	{
		IapManager.onPurchaseUpdateEvent -= OnPurchaseUpdate;
		Prefs.Instance.RemoveOnValueChangeListener("vip", OnVipChanged);
		base.OnDestroy ();
	}

	public void OnClickButtonNewGame() {
		// The winning-deal flag is cleared and UpdateDeadStatics runs before the new game starts.
		// Open stats, with entrance "1", are uploaded only when StartNewGame returns a result.
		game.SetWinningDeal(false);
		game.UpdateDeadStatics();

		Game.StartGameReturn ret = game.StartNewGame(true);
		if (ret != null) {
			AppUtils.Upload101("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount), true);
			AppUtils.Upload103("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount));
		}
		Dismiss();
	}

	public void OnClickButtonWinningDeal() {
		// The flag is set to true here; unlike the other start paths, this one uploads no open
		// stats.
		game.SetWinningDeal(true);

		game.UpdateDeadStatics();
		Game.StartGameReturn ret = game.StartNewGame(true);
		Dismiss();
	}

	public void OnClickButtonReplay() {
		game.UpdateDeadStatics();

		Game.StartGameReturn ret = game.RestartGame ();
		if (ret != null) {
			AppUtils.Upload101("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount), true);
			AppUtils.Upload103("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount));
		}
		Dismiss();
	}

	public void OnClickButtonClassic() {
		// The pref is saved before any prompt, so it holds whichever option is chosen. A prompt
		// appears only while a game is running or preparing, and only the NEW GAME callback, the
		// second one, acts: it starts a game, uploads entrance "4" and closes every dialog.
		// Otherwise this dialog stays open.
		Prefs.Instance.SetBool ("vegas", false);
		Prefs.Instance.Save ();

		if ( game.currentState == Game.State.RunningPlaying 
			|| game.currentState == Game.State.RunningPreparing ) {
			
			string msg = "BY TURNING {0} VEGAS MODE, YOU CAN START A NEW GAME IN {1} OR RESUME THE CURRENT MODE AND START NEXT GAME IN {1}.";
			string text = string.Format (msg, "OFF", "STANDARD MODE");
			DialogTwoButtonsController.Show (text, 
				"RESUME", DialogTwoButtonsController.ButtonColor.GREEN,
				"NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN,
				null, (DialogController okController) => {
				game.UpdateDeadStatics();

				Game.StartGameReturn ret = game.StartNewGame (true);
				if (ret != null) {
					AppUtils.Upload101("solitaire_game_open", string.Empty, "4", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount), true);
					AppUtils.Upload103("solitaire_game_open", string.Empty, "4", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount));
				}
				DialogManager.Instance.CloseAll ();
			});
		}
	}

	public void OnClickButtonVegas() {			
		// Mirrors OnClickButtonClassic with Vegas turned on.
		Prefs.Instance.SetBool ("vegas", true);
		Prefs.Instance.Save ();

		if ( game.currentState == Game.State.RunningPlaying 
			|| game.currentState  == Game.State.RunningPreparing ) {
			
			string msg = "BY TURNING {0} VEGAS MODE, YOU CAN START A NEW GAME IN {1} OR RESUME THE CURRENT MODE AND START NEXT GAME IN {1}.";
			string text = string.Format (msg, "ON", "VEGAS MODE");
			DialogTwoButtonsController.Show (text, 
				"RESUME", DialogTwoButtonsController.ButtonColor.GREEN,
				"NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN,
				null, (DialogController okController) => {
				game.UpdateDeadStatics();

				Game.StartGameReturn ret = game.StartNewGame(true);
				if (ret != null) {
					AppUtils.Upload101("solitaire_game_open", string.Empty, "4", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount), true);
					AppUtils.Upload103("solitaire_game_open", string.Empty, "4", StatCode.GetTab(game.mode, ret.scoringMethod, ret.drawCount));
				}
				DialogManager.Instance.CloseAll ();
			});
		}
	}

	public void OnClickDailyChallenge() {
		// The menu is dismissed before the next dialog opens, and game is handed on so that dialog
		// can act on the same game.
		Dismiss();
		GameObject dialog = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
		DialogDailyChallengeController dailyChallengeController = DialogManager.Instance.ShowDialog(dialog) as DialogDailyChallengeController;
		dailyChallengeController.game = game;

		AppUtils.Upload101WithEntrance("solitaire_daily_enter", string.Empty, "1");
	}

	public void OnClickSettings() {
		Dismiss();
		GameObject dialog = DialogManager.Instance.LoadDialog("DialogSettings");
		DialogSettingsController settingsController = DialogManager.Instance.ShowDialog(dialog) as DialogSettingsController;
		settingsController.game = game;
	}

	public void OnClickButtonRemoveAds() {
		IapManager.Purchase(0);

		AppUtils.Upload101("solitaire_pay_click", string.Empty, "1", StatCode.TAB_PAY_REMOVE_ADS, false);
	}

	private void RemoveButtonRemoveAds() {
		RemoveButton("ButtonRemoveAds");
	}

	public void OnClickBigPack() {
		IapManager.Purchase(2);
		AppUtils.Upload101("solitaire_pay_click", string.Empty, "1", StatCode.TAB_PAY_BIG_PACK, false);
	}

	private void UpdateRedDot() {
		// The dot shows unless the stored string equals today's date as year-MM-DD; for month 3
		// and day 7 the tail is "-03-07", so the stored value must use the same padding.
		string lastEnterDate = Prefs.Instance.GetString("enter_daily_challenge_time_last");
		DateTime now = DateTime.Now;
		string today = string.Format("{0}-{1:D2}-{2:D2}", now.Year, now.Month, now.Day);
		redDot.gameObject.SetActive(lastEnterDate != today);
	}

	private void OnPurchaseUpdate(int id, int oldValue, int newValue) {
		// A newValue of 1 for item 0, 1 or 2 removes the remove-ads button; item 2 also hides the
		// promotion.
		if( id == 0
			|| id == 2 
			|| id == 1 ) {
			if(newValue == 1) {
				RemoveButtonRemoveAds();
			}
		}

		if(id == 2 && newValue == 1) {
			this._promotion.SetActive(false);
		}
	}

	/// <summary>
	/// Turns the menu into the challenge version: daily challenge, mode and New buttons are hidden
	/// and Quit Challenge is shown. Unlike RemoveButton, these Find calls expect ButtonNew and
	/// ButtonQuitChallenge to exist.
	/// </summary>
	public void ShowDailyChallengeLayout() {
		RemoveButton("ButtonDailyChallenge");
		mButtonVegas.SetActive (false);
		mButtonClassic.SetActive (false);
		_mainFrame.transform.Find("ButtonNew").gameObject.SetActive(false);
		_mainFrame.transform.Find("ButtonQuitChallenge").gameObject.SetActive(true);
		needRebuild = true;
	}

	public void OnClickQuitChallenge() {
		DialogTwoButtonsController.Show ("DAILY CHALLENGE HAS NOT COMPLETED, DO YOU WANT TO LEAVE?",
			"LEAVE", DialogTwoButtonsController.ButtonColor.GREEN,
			"KEEP", DialogTwoButtonsController.ButtonColor.GREEN,
			(DialogController okController) => {
			GameObject dialogPrefab = DialogManager.Instance.LoadDialog ("DialogDailyChallenge");
			DialogDailyChallengeController dailyChallengeDialog = DialogManager.Instance.ShowDialog (dialogPrefab) as DialogDailyChallengeController;
			dailyChallengeDialog.game = game;
			game.UpdateDeadStatics();
			dailyChallengeDialog.backToStartNewGame = true;
		});
		Dismiss ();
	}

	public void OnClickSubscription() {		
		Dismiss();

		GameObject dialog = DialogManager.Instance.LoadDialog("DialogSubscription");
		DialogSubscriptionController subscriptionDialog = DialogManager.Instance.ShowDialog(dialog) as DialogSubscriptionController;

		// Resets subsRewardThemeId to 0 before the subscription dialog is used; statEntry "2"
		// marks this menu as the entry point.
		IapManager.subsRewardThemeId = 0;
		subscriptionDialog.statEntry = "2";
		AppUtils.Upload103("solitaire_subscription_show", string.Empty, "2", 2);
	}

	public void OnClickRecord() {
		GameObject dialog = DialogManager.Instance.LoadDialog("New/InformationView");
		DialogManager.Instance.ShowDialog(dialog);
	}

	private void RemoveButton(string buttonName) {
		// A missing child is ignored, and only a hidden button flags a rebuild.
		Transform button = _mainFrame.transform.Find(buttonName);
		if(button != null) {
			button.gameObject.SetActive(false);
			needRebuild = true;
		}
	}

	private void UpdateHeader() {
		// Nothing happens unless normalHeader is assigned. For types 1 to 3, exactly one of the
		// three headers is active.
		if(normalHeader != null) {
			
			Debug.Log("UpdateHeader -> currentHeaderType = " + headerType);
			if(headerType == HEADER_TYPE_UNKONW) {
				return;
			}
			
			normalHeader.SetActive(headerType == HEADER_TYPE_NO_AD);
			fbHeader.SetActive(headerType == HEADER_TYPE_FB);
			mopubHeader.SetActive(headerType == HEADER_TYPE_MOPUB);

			if(headerType == HEADER_TYPE_NO_AD) {
				Vector2 max = _frame.GetComponent<Image>().rectTransform.offsetMax;
				Vector2 min = _frame.GetComponent<Image>().rectTransform.offsetMin;
				// 321 / 2 is 160 in integer division, so the top edge drops by 160, the bottom
				// rises by 160, and the frame shrinks by 320, not 321.
				int delta = HEIGHT_FRAME_AD - HEIGHT_FRAME_NO_AD;
				_frame.GetComponent<Image>().rectTransform.offsetMax = new Vector2(max.x, max.y - delta / 2);
				_frame.GetComponent<Image>().rectTransform.offsetMin = new Vector2(min.x, min.y + delta / 2);
			}
			needRebuild = true;
		}

	}

	private void OnVipChanged(string key) {
		// Only a positive value acts, by hiding the subscription button; a later drop to 0 does
		// not restore it.
		if (Prefs.Instance.GetInt (key) > 0) {
			RemoveButton ("ButtonSubscription");
		}
	}

	private void OnClickCloseAd() {
		// Writes the field and calls UpdateHeader directly, which has the same effect as setting
		// headerType.
		mHeaderType = HEADER_TYPE_NO_AD;
		UpdateHeader();
	}
}
