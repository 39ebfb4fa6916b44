/*
 * Runs a card-game session on top of a GameView. It deals a new table or restores a saved one,
 * turns the view's events into moves, score, time and state changes, and keeps progress in Prefs
 * so a Normal game can resume after a relaunch. StartNewGame, RestartGame and
 * StartDailyChallengeGame each reset the per-game fields, load data into the view and enter
 * RunningPreparing. The first move event then switches to RunningPlaying and starts the timer, and
 * a finished table switches to RunningEnd, updates records and plays the celebration. In Normal
 * mode the score, move and time helpers write through to Prefs, and ChangeData and SetStaticData
 * save and restore the magic stick and gift box fields as a pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.SceneManagement;

/// <summary>
/// Expected to exist once per scene; Awake registers the first instance as the static instance, and
/// every instance wires its own view, timer and Prefs listener.
/// </summary>
public class Game : MonoBehaviour
{
	[SerializeField] private Text timeText;
	[SerializeField] private Text scoreText;
	[SerializeField] private Text moveCountText;
	[SerializeField] private Button buttonAutoCollect;
	[SerializeField] private Button buttonMagicStick;
	[SerializeField] private Button buttonMagicStickLeft;
	[SerializeField] private Button buttonSkipCelebrate;
	[SerializeField] private BottomMenuBarController menuBarBottom;
	[SerializeField] private SoundManager soundManager;
	[SerializeField] private Image redDot;
	[SerializeField] private GameObject wingBox;
	[SerializeField] private GameObject giftBoxTrail;
	[SerializeField] private GameObject giftBoxFireworks;
	[SerializeField] private GameObject giftBox;

	/// <summary>
	/// Lifecycle of one deal. ChangeState is the only place that assigns it inside this class, and
	/// each transition starts or stops the timer.
	/// </summary>
	public enum State
	{
		Empty,             // When CardView is empty, say initial state.
		RunningPreparing,  // After deal cards, but before making any movement.
		RunningPlaying,    // After any movement happening, if you can cancel this move.
		RunningEnd,        // When game is over.
	}

	public enum Mode
	{
		Normal,
		DailyChallenge
	}

	public State currentState { get; set; }
	public Mode mode;
	/// <summary>
	/// Advanced only by Update through InjectTimeDelta, so elapsed time counts only while the timer
	/// is started and the component updates.
	/// </summary>
	private Timer mTimer = new Timer();
	/// <summary>
	/// Non-null only while the skip-celebrate button animation runs; CelebrateEnd and the skip
	/// button both check it, so the result dialog opens once per win.
	/// </summary>
	private ActionRun mActionButtonSkipCelebrate;
	/// <summary>
	/// Rolling counter that picks the foundation sound; each use advances it and it is reset to 0
	/// on each new or restarted deal.
	/// </summary>
	private int mIndexAudioCollect;
	/// <summary>
	/// Set by OnGameFinished and read by ShowGameResultDialog for the same win.
	/// </summary>
	private bool mIsNewBest;
	/// <summary>
	/// Theme unlocked by a win, held until the next DealCardEnd shows the award dialog and then
	/// cleared.
	/// </summary>
	private ThemeBean _redeemBean;
	/// <summary>
	/// Set to 1 at deal start unless AdManager reports ads evaded, in which case it is 0; a
	/// non-zero value still enables the magic stick when magicStickCount is 0, and
	/// GainMagicStick(false) decrements it.
	/// </summary>
	private int magicStickVideo;
	private bool mHasUsedMagicStick;
	/// <summary>
	/// offsetMax of the wing box captured in Awake, reused by ShowWingBox to put the box back at
	/// its start before each flight.
	/// </summary>
	private Vector2 mInitOffsetWingBox;
	/// <summary>
	/// Deal of the current game, used for replays, stat tabs and the save; CheckOver may replace it
	/// with the deal stored in the save.
	/// </summary>
	private BasicGameData mLastInitGameData;
	/// <summary>
	/// Up to the last ten deals, oldest first; CreateWinnableGame refuses any candidate equal to
	/// one of them.
	/// </summary>
	private List<BasicGameData> historyGameData = new List<BasicGameData>();

	public GameView gameView;
	public ScoringMethod scoringMethod { get; set; }
	public int score { get; set; }
	public int moveCount { get; set; }
	/// <summary>
	/// Passes through to the timer, so setting it from outside changes what the time label and
	/// SummarizeScore see.
	/// </summary>
	public float elapsedTime { get { return mTimer.elapsedTime; } set { mTimer.elapsedTime = value; } }

	/// <summary>
	/// Normally 0 or more, or DialogUseMagicController.INFINITE_STICK_COUNT for VIP players, which
	/// UseMagicStick never decrements.
	/// </summary>
	public int magicStickCount { get; set; }

	/// <summary>
	/// Date of the current daily challenge, stored by StartDailyChallengeGame.
	/// </summary>
	public int year;
	public int month;
	public int day;

	/// <summary>
	/// Reference resolution used by AdjustMainCameraToFit; only designedWidthPixels goes into the
	/// new camera size, and designedHeightPixels sets the pixels-per-unit scale.
	/// </summary>
	public const int designedWidthPixels = 1080;
	public const int designedHeightPixels = 1920;

	private bool isLastGameDead;
	private bool needWinning;
	/// <summary>
	/// Realtime seconds at the previous game start, so UploadGameTime can report how long each game
	/// lasted.
	/// </summary>
	private float lastStartGameTime;
	/// <summary>
	/// Set by OneKeyWin and cleared on every new or restarted deal; while set, each finished magic
	/// stick move starts another one.
	/// </summary>
	private bool isOneKeyWinCheating;
	/// <summary>
	/// Limits the activity summary dialog to one showing per Game instance.
	/// </summary>
	private bool hasShowedActivityDialog;
	/// <summary>
	/// Keeps OnActivityReady from being subscribed to Activity.onReadyEvent more than once.
	/// </summary>
	private bool activityReadyListenerAdded;

	/// <summary>
	/// Counts reveal moves in the current deal; it triggers the gift box at 6 and goes down again
	/// on UndoRevealCard.
	/// </summary>
	private int revealedPokerCount;
	/// <summary>
	/// Keeps the gift box to at most one showing per deal, and is restored from Prefs when a saved
	/// game resumes.
	/// </summary>
	private bool hasShownGiftBox;
	private DialogGiftBox.GiftType giftBoxType;
	private int giftBoxCoins;

	private GameObject prefabDialogGameResult;

	/// <summary>
	/// Previous login time read from "log_t" in Start, or null when no timestamp was stored;
	/// AwardForDailyLogin compares it with today.
	/// </summary>
	private DateTime? lastLoginTime;

	/// <summary>
	/// firstClickTime and clickCount together detect four rapid taps for OnClickButtonGoldFinger.
	/// </summary>
	private float firstClickTime;
	private int clickCount;

	private static Game sInstance;
	/// <summary>
	/// Elapsed-time threshold in seconds below which a game counts as not yet started, used so play
	/// counts and dead-end stats skip untouched deals.
	/// </summary>
	private float FLOAT_MIN = 0.05f;

	/// <summary>
	/// Scoring method and draw count of the deal just started, returned so callers can build their
	/// stat tab.
	/// </summary>
	public class StartGameReturn
	{
		public ScoringMethod scoringMethod;
		public int drawCount;

		public StartGameReturn(ScoringMethod scoringMethod, int drawCount)
		{
			this.scoringMethod = scoringMethod;
			this.drawCount = drawCount;
		}
	}

	public static Game GetInstance()
	{
		return sInstance;
	}

	// Call this when launch.
	private void LoadAllConfigs()
	{
		CardDistributionSelector.Load();
	}

	private void Awake()
	{
		// Only the first instance sends the launch message, creates ResourceController and loads
		// configs; the per-instance wiring below runs every time.
		if (sInstance == null)
		{
			AppUtils.SendHostMessage(4400);
			ResourceController.GetInstance();
			LoadAllConfigs();
			sInstance = this;
		}

		AdjustMainCameraToFit();

		// Every gameplay event from the view comes back through OnGameViewEvent, which drives
		// score, moves, saving and state.
		gameView.handleEventDelegate = OnGameViewEvent;
		mTimer.onSecChanged = OnSecChanged;
		buttonAutoCollect.gameObject.SetActive(false);
		buttonSkipCelebrate.gameObject.SetActive(false);

		mInitOffsetWingBox = wingBox.GetComponent<RectTransform>().offsetMax;
		currentState = State.Empty;
		// The result dialog prefab is loaded once here and reused by every ShowGameResultDialog
		// call.
		prefabDialogGameResult = DialogManager.Instance.LoadDialog("DialogGameResult");

		// Turning "auto_hint" on or off restarts or cancels the view's hint countdown right away;
		// OnDestroy removes this listener.
		Prefs.Instance.AddOnValueChangeListener("auto_hint", OnAutoHintChange);
	}

	private void OnDestroy()
	{
		Prefs.Instance.RemoveOnValueChangeListener("auto_hint", OnAutoHintChange);
	}

	private System.Collections.IEnumerator Start()
	{
		// Waits one frame so the launch-finished notice goes out after the first frame has run.
		yield return null;
		AppUtils.TellAndroidLaunchFinish();

		// last login
		if (Prefs.Instance.GetInt("log_t") != -1)
		{
			lastLoginTime = DateTimeUtils.TimestampToDateTime(Prefs.Instance.GetInt("log_t"));
		}
		else
		{
			lastLoginTime = null;
		}
		// Saves the current time right away, so a later launch on the same day no longer counts as
		// a new day.
		Prefs.Instance.SetInt("log_t", DateTimeUtils.DateTimeToTimestamp(DateTime.Now));
		Prefs.Instance.Save();
	}

	private void LaunchFinish(string abtestScheme)
	{
		// This last-enter time comes from AppUtils and is separate from the "log_t" value that
		// Start keeps in Prefs.
		long lastEnterTime = AppUtils.GetLastEnterTime();
		DateTime lastDate = DateTimeUtils.JavaTimeStampToDateTime(lastEnterTime);
		DateTime curDate = DateTime.Now;
		print("subscription abtest scheme: " + abtestScheme);
		if (lastEnterTime > 0)
		{
			print("subscription 上次打开游戏日期: " + lastDate.ToString());
		}
		print("subscription 本次打开游戏日期: " + curDate.ToString());
		ShowLaunchInterstitialAndStartGame();
		// A first launch of the day also runs OnDailyLogin, after the game has already been
		// started.
		if (!DateTimeUtils.IsSameDate(curDate, lastDate))
		{
			OnDailyLogin();
		}
		// Config and ad loading begins after the first game has been started and shown.
		RequestConfigsAndAds();
	}

	private void RequestConfigsAndAds()
	{
		Activity.Init();
		ThemeStore.Init();
		ThemeStore.Instance.RequestRefreshAllNotCallBack();
		AdManager.GetInstance().LoadAllAds();
		AdManager.GetInstance().PreloadRewardedVideos();
	}

	private void OnDailyLogin()
	{

		// VIP players get 1500 coins plus a random awardable theme, or 6500 coins when no theme
		// can be awarded.
		if (Prefs.Instance.GetInt("vip") > 0)
		{
			GameObject prefabSubsReward = DialogManager.Instance.LoadDialog("DialogSubscriptionReward");
			DialogSubscriptionReward dialog = DialogManager.Instance.ShowDialog(prefabSubsReward) as DialogSubscriptionReward;

			IapManager.subsRewardThemeId = 0;
			ThemeBean bean = ThemeStore.Instance.GetRandomAwardableTheme();
			if (bean != null)
			{
				ResourceController.GetInstance().GainCoins(1500, 8);
				// Ownership is written to Prefs and saved right away, so the granted theme
				// survives a crash before the next save.
				OwnedItems.GetInstance().SetOwnedCount(bean.id, 1);

				OwnedItems.GetInstance().OutputToPrefs();
				Prefs.Instance.Save();
				dialog.SetCoins(1500, true);
			}
			else
			{
				ResourceController.GetInstance().GainCoins(6500, 8);
				dialog.SetCoins(6500, false);
			}
		}
	}

	private void ShowSubscriptionIfNeeded()
	{
		// Non-VIP players see the subscription dialog first, and the game starts from
		// OnDialogSubsDismiss once it has closed; VIP players start at once.
		if (Prefs.Instance.GetInt("vip") == 0)
		{
			GameObject prefabDiaglogSubsCountdown = DialogManager.Instance.LoadDialog("DialogSubscription");
			DialogSubscriptionController dialog = DialogManager.Instance.ShowDialog(prefabDiaglogSubsCountdown) as DialogSubscriptionController;
			dialog.statEntry = "1";
			dialog.onDialogEvent += OnDialogSubsDismiss;
			// Records when the subscription dialog was last shown, as a DateTime string.
			Prefs.Instance.SetString("subs_pt", DateTime.Now.ToString());
			Prefs.Instance.Save();
			AppUtils.Upload103("solitaire_subscription_show", "", "1", 2);
		}
		else
		{
			ShowLaunchInterstitialAndStartGame();
		}
	}

	private void OnDialogSubsDismiss(DialogController sender, DialogController.EventType etype)
	{
		// Acts only after the dismiss animation has finished and only for a subscription dialog,
		// because other dialogs may share this handler.
		if (etype == DialogController.EventType.AnimateDismissFinish)
		{
			if (sender.GetComponent<DialogSubscriptionController>() != null)
			{
				ShowLaunchInterstitialAndStartGame();
			}
		}
	}

	private void OnDialogGiftBoxDismiss(DialogController sender, DialogController.EventType etype)
	{
		if (etype == DialogController.EventType.AnimateDismissFinish)
		{
			if (sender.GetComponent<DialogGiftBox>() != null)
			{
				// Resumes the timer that OnClickGiftBox stopped, so time spent in the gift box
				// dialog does not count.
				mTimer.StartTimer(); // After showing gift box dialog, then start the timer.
			}
		}
	}

	/// <summary>
	/// 小窗口激励视频奖励。
	/// </summary>
	void AwardForMiniWindow()
	{
		// Pending reward coins are granted, then the same amount is subtracted so the pending
		// total returns to zero and is not paid twice.
		int rewardCoins = AppUtils.GetRewardCoinsOnEnter();
		if (rewardCoins > 0)
		{
			ResourceController.GetInstance().GainCoins(rewardCoins, true, 7);
			AppUtils.AddRewardCoinsOnEnter(-rewardCoins);
		}
	}

	void AwardForDailyLogin()
	{
		// Shows the daily reward dialog when there was no previous login or it fell on an earlier
		// calendar day.
		if (lastLoginTime == null || !DateTimeUtils.IsSameDate(lastLoginTime.Value, System.DateTime.Now))
		{
			GameObject prefabDailyReward = DialogManager.Instance.LoadDialog("DialogDailyReward");
			DialogManager.Instance.ShowDialog(prefabDailyReward);
		}
	}

	private void ShowLaunchInterstitialAndStartGame()
	{
		AwardForDailyLogin();
		AwardForMiniWindow();
		AdManager.GetInstance().TryShowLaunchInterstitial();
		// Starts with needClear false, so a game saved from the last session is resumed when the
		// save is still valid.
		Game.StartGameReturn ret = StartNewGame(false);
		AppUtils.Upload101("solitaire_game_open", "", "5", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
		AppUtils.Upload103("solitaire_game_open", "", "5", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
	}

	void OnActivityReady()
	{
		// Shows the activity summary only while the activity is in its valid time, once per
		// instance, and never in the middle of active play.
		if (Activity.isInValidTime && !hasShowedActivityDialog && currentState != State.RunningPlaying)
		{
			GameObject prefab = Activity.LoadSummaryAsset();
			DialogManager.Instance.ShowDialog(prefab);
			hasShowedActivityDialog = true;
		}
	}

	public void LoadGame(IBasicGameData gameData, GameView.ExtraData extraData)
	{
		// Card data is loaded before the extra data, and the view must hold both before StartGame
		// or ContinueGame is called.
		gameView.LoadGameData(gameData);
		gameView.LoadGameExtraData(extraData);
	}

	private void OnAutoHintChange(string key)
	{
		if (Prefs.Instance.GetBool(key))
		{
			gameView.CountDownAutoHint();
		}
		else
		{
			gameView.CancelAutoHint();
		}
	}

	private void Update()
	{
		// Feeds frame time into the timer each frame; the timer fires onSecChanged when whole
		// seconds change.
		mTimer.InjectTimeDelta(Time.deltaTime);
	}

	private int GetRandomGameNum()
	{
		// Seeds Unity's global random from the clock's ticks, so two calls within the same second
		// still differ; it also resets the sequence that other code using UnityEngine.Random
		// relies on.
		int timestamp = (int)DateTime.UtcNow.Ticks;
		UnityEngine.Random.InitState(timestamp);
		// Range with int arguments excludes the maximum, so the game number lies from 1 to
		// int.MaxValue - 1.
		return UnityEngine.Random.Range(1, int.MaxValue);
	}

	private void PushHistoryGame(BasicGameData gameData)
	{
		// Keeps at most ten deals; the eleventh push drops the oldest one.
		if (historyGameData.Count == 10)
		{
			historyGameData.RemoveAt(0);
		}
		historyGameData.Add(gameData);
	}

	public void SetWinningDeal(bool needWin)
	{
		needWinning = needWin;
	}

	private BasicGameData CreateWinnableGame(int maxDrawCount)
	{
		BasicGameData ret = null;
		// Picks a random index among the stored distributions, deals it, and tries again whenever
		// the result equals any deal in historyGameData.
		int capacity = CardDistributionSelector.GetCapacity();
		while (true)
		{
			int index = UnityEngine.Random.Range(0, capacity);
			// The deal must be dealt before the comparison, since Equals runs on dealt data.
			ret = new NumberedBasicGameData(maxDrawCount, CardDistributionSelector.GetGameNumber(index));

			ret.DealCards();
			for (int i = 0; i < historyGameData.Count; i++)
			{
				BasicGameData historyGame = historyGameData[i];
				if (ret.Equals(historyGame))
				{
					ret = null;
					break;
                }
            }

			if (ret != null)
			{
				return ret;
            }
		}


	}

	/// <summary>
	/// 参照Prefs历史记录和权重值，生成新数据。
	/// </summary>
	/// <returns>The a data.</returns>
	private BasicGameData GenerateGameData()
	{

		BasicGameData ret = null;

		// Stored draw count from the "draw_mode" key, passed to each kind of game data.
		int maxDrawCount = Prefs.Instance.GetInt("draw_mode");
		// The first three games ever played use preset deals 0, 1 and 2, indexed by "game_count",
		// before any random or winnable deals.
		if (Prefs.Instance.GetInt("game_count") < 3)
		{
			ret = new PresetTableauCardsGameData(maxDrawCount, Prefs.Instance.GetInt("game_count"));
			ret.DealCards();
		}
		else
		{
			// Winnable deals are used only outside Vegas scoring; a Vegas game gets a random
			// numbered deal even when winnability is requested.
			if (needWinning || Prefs.Instance.GetBool("all_winning"))
			{
				if (!Prefs.Instance.GetBool("vegas"))
				{
					ret = CreateWinnableGame(maxDrawCount);
				}
				else
				{
					ret = new NumberedBasicGameData(maxDrawCount, GetRandomGameNum());
					ret.DealCards();
				}
			}
			else
			{
				ret = new NumberedBasicGameData(maxDrawCount, GetRandomGameNum());
				ret.DealCards();
			}
		}
		// Every call counts a game; StartNewGame takes the increment back when it resumes a saved
		// game instead.
		Prefs.Instance.SetInt("game_count", Prefs.Instance.GetInt("game_count") + 1);
		Prefs.Instance.Save();
		return ret;
	}

	private void PromptDailyChallengeIfNeeded()
	{
		var bubbleDateStr = Prefs.Instance.GetString("start_game_time_last");
		var curDate = DateTime.Now;
		// Builds a yyyy-MM-dd key for today, e.g. 2 March 2025 gives "2025-03-02", so the
		// comparison works on calendar days.
		var curDateStr = string.Format("{0}-{1:D2}-{2:D2}", curDate.Year, curDate.Month, curDate.Day);
		if (bubbleDateStr != curDateStr)
		{
			// hide and counting up to invoke a bubble animation
			// compact with phone rotation and game pause.
			menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(false);
			// On the first new game of a day the prompt stays hidden for 10 seconds, shows for 6
			// seconds, then hides again.
			new ActionRunSequence(this, new ActionRun[] {
				new ActionRunWait(this, 10f),
				new ActionRunCallFunc(this, () => menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(true)),
				new ActionRunWait(this, 6f),
				new ActionRunCallFunc(this, () => menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(false))
			}).Run();
			AppUtils.Upload101WithEntrance("solitaire_bubbles_show");
		}
		else
		{
			menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(false);
		}

		// Today's key is stored unconditionally, so later games on the same day skip the bubble.
		Prefs.Instance.SetString("start_game_time_last", curDateStr);
		Prefs.Instance.Save();
	}

	private void UploadGameTime()
	{
		var realTime = Time.realtimeSinceStartup;
		// Sends the seconds since the previous game start, e.g. starts at 100.0 and 340.5 send
		// "240.5", then moves the start mark forward.
		AppUtils.Upload101WithTab("new_game_time", (realTime - lastStartGameTime).ToString());
		lastStartGameTime = realTime;
	}

	public StartGameReturn StartDailyChallengeGame(int year, int month, int day)
	{
		// Mode is set first, so the score, move and timer resets below skip their Prefs writes and
		// no Normal save is touched.
		mode = Mode.DailyChallenge;
		if (currentState != State.Empty)
		{
			UploadGameTime();
		}

		this.year = year;
		this.month = month;
		this.day = day;

		// Don't try to start game if we already show interstitial ads this time.
		if (currentState != State.Empty)
		{
			AdManager.GetInstance().ShowAdOutOfIntervalIfCan(AdManager.AdEntry.FullScreenEnterGame, AdManager.interstitialInterval, AdManager.AdEntry.FullScreenEnterGame.ToString());
		}

		// Leaving a game that has already moved counts as a failure for that game.
		if (currentState == State.RunningPlaying)
		{
			AppUtils.Upload101WithTab("solitaire_game_fail", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
		}

		giftBox.SetActive(false);
		giftBoxTrail.SetActive(false);
		giftBoxFireworks.SetActive(false);
		buttonAutoCollect.gameObject.SetActive(false);

		gameView.Clear(false);
		isOneKeyWinCheating = false;
		// VIP players get INFINITE_STICK_COUNT sticks; all others get one stick per deal.
		magicStickCount = Prefs.Instance.GetInt("vip") > 0 ? DialogUseMagicController.INFINITE_STICK_COUNT : 1;
		mHasUsedMagicStick = false;
		magicStickVideo = AdManager.GetInstance().IsAdEvaded() ? 0 : 1;
		mIndexAudioCollect = 0;
		revealedPokerCount = 0;
		hasShownGiftBox = false;

		GameView.ExtraData extraData = new GameView.ExtraData();
		extraData.deckTraverseCount = 0;
		// The challenge deal uses the same deckTraverseLimit of -1 that StartNewGame gives
		// standard scoring.
		extraData.deckTraverseLimit = -1;

		// The deal depends only on the date, through a distribution value, and always uses draw
		// count 1, so every player gets the same table for a given day.
		NumberedBasicGameData nData
			= new NumberedBasicGameData(1, CardDistributionSelector.GetDistributionValue(new System.DateTime(year, month, day)));

		nData.DealCards();
		mLastInitGameData = nData;
		PushHistoryGame(mLastInitGameData);

		LoadGame(mLastInitGameData, extraData);
		gameView.StartGame();

		// The state change comes after StartGame, and ChangeState here stops the timer and
		// refreshes the magic stick buttons.
		ChangeState(State.RunningPreparing);

		// Daily challenges always use standard scoring, whatever the player's preference.
		scoringMethod = ScoringMethod.STANDARD;
		ResetScore();
		ResetMoveCount();
		ResetTimer();

		AppUtils.UACTrackEvent("solitaire_daily_enter");
		return null;
	}

	/// <summary>
	/// </summary>
	/// <param name="needClear">是否丢弃上一局</param>
	public StartGameReturn StartNewGame(bool needClear)
	{
		mode = Mode.Normal;
		// Mode becomes Normal before the daily prompt, ad and stat logic, so they all see a Normal
		// game.
		PromptDailyChallengeIfNeeded();

		// Empty means this is the first game since launch, so there is no previous game to time or
		// to precede with an interstitial.
		if (currentState != State.Empty)
		{
			UploadGameTime();
			AdManager.GetInstance().ShowAdOutOfIntervalIfCan(AdManager.AdEntry.FullScreenEnterGame, AdManager.interstitialInterval, AdManager.AdEntry.FullScreenEnterGame.ToString());
		}

		ScoringMethod newScoringMethod = Prefs.Instance.GetScoringMethod();
		int scoreBonus = 0;
		// The starting score depends on scoring: 0 for standard and -52 for Vegas, while
		// cumulative Vegas is handled below.
		switch (newScoringMethod)
		{
			case ScoringMethod.STANDARD:     // 标准计分：起始分数=0
				scoreBonus = 0;
				break;
			case ScoringMethod.VEGAS:        // 维加斯一次性计分：起始分数=-52
				scoreBonus = -52;
				break;
			case ScoringMethod.VEGAS_CUMULATIVE:    // 维加斯累计计分：起始分数=(上次分数-52)
				// Cumulative Vegas carries the stored score forward minus the 52 stake, and a new
				// deal below writes it back right away, so the stake is charged even if the game is
				// then abandoned. Example: a stored 30 starts the new game at -22.
				scoreBonus = Prefs.Instance.GetInt("vegas_cumulative_score") - 52;
				break;
			default: break;
		}

		// scoringMethod and mLastInitGameData still describe the abandoned game here, because both
		// are replaced further down.
		if (currentState == State.RunningPlaying)
		{
			AppUtils.Upload101WithTab("solitaire_game_fail", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
		}

		// Hide gift box on timer.
		giftBox.SetActive(false);
		giftBoxTrail.SetActive(false);
		giftBoxFireworks.SetActive(false);

		buttonAutoCollect.gameObject.SetActive(false);
		// needClear is passed to the view with the table; the save check below decides whether a
		// saved game is resumed.
		gameView.Clear(needClear);
		scoringMethod = newScoringMethod;
		magicStickCount = Prefs.Instance.GetInt("vip") > 0 ? DialogUseMagicController.INFINITE_STICK_COUNT : 1;
		isOneKeyWinCheating = false;
		mHasUsedMagicStick = false;
		magicStickVideo = AdManager.GetInstance().IsAdEvaded() ? 0 : 1;
		mIndexAudioCollect = 0;
		revealedPokerCount = 0;
		hasShownGiftBox = false;

		// A fresh deal is generated and pushed into history even when a saved game is about to be
		// resumed; CheckOver then swaps mLastInitGameData for the saved deal.
		mLastInitGameData = GenerateGameData();
		PushHistoryGame(mLastInitGameData);

		GameView.ExtraData extraData = new GameView.ExtraData();
		extraData.deckTraverseCount = 0;

		// Standard scoring gets -1; for Vegas the limit is 3 when drawCount is 3 and 1 otherwise.
		extraData.deckTraverseLimit = (scoringMethod == ScoringMethod.STANDARD) ? -1 : ((mLastInitGameData.drawCount == 3) ? 3 : 1);

		LoadGame(mLastInitGameData, extraData);

		// 准备抽牌状态
		// 1. 新游戏
		// 2. 上一局游戏毁坏或主动毁坏
		// After a win the saved table is not loaded back; the new deal clears the flag.
		if (Prefs.Instance.GetBool("game_is_end") || CheckOver())
		{
			Prefs.Instance.SetBool("game_is_end", false);
			if (newScoringMethod == ScoringMethod.VEGAS_CUMULATIVE)
			{
				// Writes the carried score minus 52 back at once, so the stake stays recorded even
				// if the app closes before the next move.
				Prefs.Instance.SetInt("vegas_cumulative_score", scoreBonus);
				Prefs.Instance.Save();
			}
			ResetMoveCount();
			ResetTimer();
			ResetScore(scoreBonus);
			// Saves the fresh magic stick and gift box fields so a later resume starts from this
			// deal's values.
			ChangeData();
			gameView.StartGame();
		}
		else
		{
			// Undoes the "game_count" increment from GenerateGameData, because resuming a save
			// does not count as a new game.
			Prefs.Instance.SetInt("game_count", Prefs.Instance.GetInt("game_count") - 1);
			// Restores time, score, moves and the magic stick and gift box fields from Prefs, so
			// the resumed view shows where play stopped.
			SetStaticData();
			gameView.ContinueGame();
			UpdateButtonMagicStickState();
			BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartNewGame);
		}
		// Both branches end in RunningPreparing, so the timer stays stopped until the first move
		// event arrives.
		ChangeState(State.RunningPreparing);
		return new StartGameReturn(scoringMethod, mLastInitGameData.drawCount);
	}

	public StartGameReturn RestartGame()
	{
		// Timing and the interstitial run before the state check, so they also happen when the
		// call then returns null.
		UploadGameTime();
		// Don't try to restart game if we already show interstitial ads this time.
		AdManager.GetInstance().ShowAdOutOfIntervalIfCan(AdManager.AdEntry.FullScreenEnterGame, AdManager.interstitialInterval, AdManager.AdEntry.FullScreenEnterGame.ToString());
		// Restart needs a deal that is already loaded; in the Empty state there is nothing to
		// replay and null is returned.
		if (currentState == State.RunningPreparing || currentState == State.RunningPlaying || currentState == State.RunningEnd)
		{
			// Replays keep standard scoring in the daily challenge and take the player's current
			// preference otherwise.
			scoringMethod = mode == Mode.DailyChallenge ? ScoringMethod.STANDARD : Prefs.Instance.GetScoringMethod();
			int scoreBonus = 0;
			switch (scoringMethod)
			{
				case ScoringMethod.STANDARD:     // 标准计分：起始分数=0
					scoreBonus = 0;
					break;
				case ScoringMethod.VEGAS:        // 维加斯一次性计分：起始分数=-52
					scoreBonus = -52;
					break;
				case ScoringMethod.VEGAS_CUMULATIVE:    // 维加斯累计计分：起始分数=(上次分数-52)
					// Each cumulative Vegas replay charges another 52 and saves at once; e.g. a
					// stored 10 becomes -42 and the game starts at -42.
					scoreBonus = Prefs.Instance.GetInt("vegas_cumulative_score") - 52;
					Prefs.Instance.SetInt("vegas_cumulative_score", scoreBonus);
					Prefs.Instance.Save();
					break;
				default: break;
			}

			if (currentState == State.RunningPlaying)
			{
				AppUtils.Upload101WithTab("solitaire_game_fail", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
			}

			// Hide gift box on timer.
			giftBox.SetActive(false);
			giftBoxTrail.SetActive(false);
			giftBoxFireworks.SetActive(false);

			buttonAutoCollect.gameObject.SetActive(false);
			// Table history is cleared on a Normal replay but passes false in the daily challenge.
			gameView.Clear(mode == Mode.Normal);
			magicStickCount = Prefs.Instance.GetInt("vip") > 0 ? DialogUseMagicController.INFINITE_STICK_COUNT : 1;
			isOneKeyWinCheating = false;
			mHasUsedMagicStick = false;
			magicStickVideo = AdManager.GetInstance().IsAdEvaded() ? 0 : 1;

			mIndexAudioCollect = 0;
			revealedPokerCount = 0;
			hasShownGiftBox = false;

			GameView.ExtraData extraData = new GameView.ExtraData();
			extraData.deckTraverseCount = 0;
			extraData.deckTraverseLimit = (scoringMethod == ScoringMethod.STANDARD) ? -1 : ((mLastInitGameData.drawCount == 3) ? 3 : 1);

			// Start new game.
			LoadGame(mLastInitGameData, extraData);
			ChangeData();
			gameView.StartGame();

			ChangeState(State.RunningPreparing);

			ResetScore(scoreBonus);
			ResetMoveCount();
			ResetTimer();

			AppUtils.Upload101WithTab("solitaire_game_replay", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));


			return new StartGameReturn(scoringMethod, mLastInitGameData.drawCount);
		}
		else
		{
			return null;
		}
	}

	public void OnClickButtonUndo()
	{
		// Undo works only in an active deal, when the view is running and no card animation is
		// playing.
		if (currentState == State.RunningPreparing || currentState == State.RunningPlaying)
		{
			if (!gameView.isRunningAnimate && gameView.currentState == GameView.State.Running)
			{
				// Hides auto-collect, since undoing may leave the table no longer
				// auto-collectable; the next move recomputes it.
				if (buttonAutoCollect.gameObject.activeSelf)
				{
					buttonAutoCollect.gameObject.SetActive(false);
				}
				// Cancelling and then counting down restarts the auto-hint timer from zero after
				// the undo.
				gameView.CancelAutoHint();
				gameView.CountDownAutoHint();
				gameView.UndoOperation();
				soundManager.PlayAudio(1, "concat&draw");
				AppUtils.Upload101WithTab("solitaire_undo", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				AppUtils.Upload101WithTab("solitaire_bottom_click", "", 4);
				AppUtils.UACTrackEvent("solitaire_items_use", 3);

			}
		}
	}

	public void OnClickButtonHint()
	{
		if (currentState == State.RunningPreparing || currentState == State.RunningPlaying)
		{
			if (gameView.currentState == GameView.State.Running)
			{
				// In a dead end a hint turns into an offer: a magic stick if one or a video stick
				// is available, else a choice between new game and replay.
				if (gameView.isDeadEnd)
				{
					if (magicStickCount > 0 || magicStickVideo > 0)
					{
						GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseMagic");
						DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseMagicController;
						dialog.game = this;
						if (magicStickCount > 0)
						{
							dialog.type = DialogUseMagicController.Type.HintUseMagicStick;
						}
						else
						{
							// With no sticks left but the video still available, the dialog offers
							// a video in exchange for a stick.
							dialog.type = DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick;
						}
						dialog.stickCount = magicStickCount;
					}
					else if (mode == Mode.Normal)
					{
						// Normal mode offers NEW GAME (green) or REPLAY (yellow); the new game
						// passes needClear true so the dead table is dropped.
						DialogTwoButtonsController.Show("NO USEFUL MOVE DETECTED.", "NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN, "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW,
						(DialogController dialog) =>
						{
							Game.StartGameReturn ret = StartNewGame(true);
							if (ret != null)
							{
								AppUtils.Upload101("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
								AppUtils.Upload103("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
							}
						},
						(DialogController dialog) =>
						{
							Game.StartGameReturn ret = RestartGame();
							if (ret != null)
							{
								AppUtils.Upload101("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
								AppUtils.Upload103("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
							}
						});
					}
					else
					{
						// The daily challenge cannot deal a new game, so only REPLAY is offered
						// next to CANCEL.
						DialogTwoButtonsController.Show("NO USEFUL MOVE DETECTED.", "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW, "CANCEL", DialogTwoButtonsController.ButtonColor.GREEN,
						(DialogController dialog) =>
						{
							Game.StartGameReturn ret = RestartGame();
							if (ret != null)
							{
								AppUtils.Upload101("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
								AppUtils.Upload103("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
							}
						},
						null);
					}
				}
				else if (!gameView.isRunningHintAnimate)
				{
					gameView.CancelAutoHint();
					gameView.GiveHint();
					gameView.CountDownAutoHint();
					soundManager.PlayAudio(1, "concat&draw");
					AppUtils.UACTrackEvent("solitaire_items_use", 3);
				}
				AppUtils.Upload101WithTab("solitaire_hint", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));

				AppUtils.Upload101WithTab("solitaire_bottom_click", "", 3);
			}
		}
	}

	public void UseMagicStick()
	{
		gameView.CancelAutoHint();
		mHasUsedMagicStick = true;
		// Infinite sticks are never decremented, so VIP players keep INFINITE_STICK_COUNT all
		// game.
		if (magicStickCount != DialogUseMagicController.INFINITE_STICK_COUNT)
		{
			--magicStickCount;
		}
		// Saves the new stick count to Prefs before the view moves cards, so a resume after this
		// point shows the used stick.
		ChangeData();
		gameView.UseMagicStick();
		UpdateButtonMagicStickState();
		soundManager.PlayAudio(3, "magic_stick");
		AppUtils.Upload101WithTab("solitaire_magic_use", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
	}

	public void OnClickButtonMagicStick()
	{
		if (currentState == State.RunningPreparing || currentState == State.RunningPlaying)
		{
			if (gameView.currentState == GameView.State.Running && !gameView.isRunningAnimate)
			{
				if (magicStickCount > 0 || magicStickVideo > 0)
				{
					GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseMagic");
					DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseMagicController;
					dialog.game = this;
					// UserClickUsable when a stick is in hand, UserClickVideoUsable when only the
					// video stick is left.
					dialog.type = (magicStickCount > 0) ? DialogUseMagicController.Type.UserClickUsable : DialogUseMagicController.Type.UserClickVideoUsable;
					dialog.stickCount = magicStickCount;
					AppUtils.Upload101WithTab("solitaire_magic_click", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				}
			}
		}
	}

	public void OnClickButtonAutoCollect()
	{
		// Auto-collect needs at least one move made and no running animation.
		if (currentState == State.RunningPlaying && !gameView.isRunningAnimate)
		{
			AppUtils.Upload103("solitaire_autocollect_click", "", "", 0);
			// The interstitial here depends on a remote switch and uses the same interval as the
			// game-start interstitial.
			if (AppUtils.autoCollectInterstitialSwitch)
			{
				AdManager.GetInstance().ShowAdOutOfIntervalIfCan(AdManager.AdEntry.FullScreenEnterGame, AdManager.interstitialInterval, "FullScreenAutoCollect");
			}
			// Channel 6 loops the collect sound until ChangeState to RunningEnd stops it.
			soundManager.PlayAudio(6, "auto_collect", true);
			buttonAutoCollect.gameObject.SetActive(false);
			gameView.CancelAutoHint();
			gameView.AutoCollect();

			BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
		}
	}

	private void OnGameViewEvent(GameView.EventType eventType, object data)
	{
		switch (eventType)
		{
			case GameView.EventType.StartNewGame:
				// The data is the draw count as an int; only Normal games store it, so daily
				// challenges do not overwrite the player's draw mode.
				if (mode == Mode.Normal)
				{
					Prefs.Instance.SetInt("cur_draw_mode", (int)data);
				}
				break;
			case GameView.EventType.DragCardWillBegin:
				gameView.CancelAutoHint();
				break;
			case GameView.EventType.DragCardEnded:
				gameView.CountDownAutoHint();
				break;
			case GameView.EventType.DealCardEnd:
				// After dealing, the initial deal is handed to the save and the table saved, so a
				// relaunch can restore the game from its first move.
				CardHistorySaver.Instance.ChangeGamaData(mLastInitGameData);
				SaveData();
				// A theme won in the previous game is awarded here, after the next deal, and then
				// cleared so it shows once.
				if (_redeemBean != null)
				{
					GameObject prefab = DialogManager.Instance.LoadDialog("DialogAwardItem");

					DialogAwardItemController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogAwardItemController;
					dialog.bean = this._redeemBean;
					this._redeemBean = null;
					dialog.game = this;
					Notification.Publisher.Instance.Publish("unseen_backdrop_change");
				}

				// If the activity is not ready yet, OnActivityReady is subscribed once and will
				// show the summary when the activity becomes ready.
				if (Activity.isReady)
				{
					OnActivityReady();
				}
				else if (!activityReadyListenerAdded)
				{
					Activity.onReadyEvent += OnActivityReady;
					activityReadyListenerAdded = true;
				}
				BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartNewGame);
				break;
			case GameView.EventType.ConcatCardAndRevealBegin:
				// A move from RunningPreparing starts play; the same check repeats for every kind
				// of move, undo and draw.
				if (currentState == State.RunningPreparing)
				{
					ChangeState(State.RunningPlaying);
				}
				break;
			case GameView.EventType.ConcatCardAndRevealStartReveal:
				{
					if (((MoveData)data).toPosition.containerType == ContainerType.FOUNDATION)
					{
						if (gameView.currentState != GameView.State.AutoCollecting)
						{
							// During auto-collect the per-card sound is skipped because the
							// looping collect sound plays; otherwise the 1..10 sounds rotate, e.g.
							// index 12 plays "score_collect_3".
							soundManager.PlayAudio(4, "score_collect_" + (mIndexAudioCollect++ % 10 + 1));
						}
					}
					else
					{
						soundManager.PlayAudio(1, "concat&draw");
					}

					++revealedPokerCount;
					// The gift box fires on the sixth reveal, or on the first reveal after 60
					// seconds, and at most once per deal.
					if (!hasShownGiftBox && (revealedPokerCount == 6 || elapsedTime >= 60))
					{
						hasShownGiftBox = true;

						if (AppUtils.giftboxSwitch)
						{
							// With no sticks left the box holds a stick; otherwise it holds coins.
							if (magicStickCount == 0)
							{
								giftBoxType = DialogGiftBox.GiftType.MagicStick;
							}
							else
							{
								giftBoxType = DialogGiftBox.GiftType.Coins;
                                // The first coin box pays 500; once "gb_s" is set by collecting
                                // one, later boxes pay 200, 250 or 300 at random.
                                if (Prefs.Instance.GetBool("gb_s"))
                                {
									int[] coinsArr = new int[] { 200, 250, 300 };
									// Reseeds Unity's random from Unix seconds, which also resets
									// the sequence that other UnityEngine.Random users see.
									int timestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
									UnityEngine.Random.InitState(timestamp);
									giftBoxCoins = coinsArr[UnityEngine.Random.Range(0, 3)];
                                }
                                else
                                {
									giftBoxCoins = 500;
								}
							}

							// Find the poker card to reveal.
							CardPosition revealedCardFromPosition = ((MoveData)data).fromPosition;


							CardPosition pos = new CardPosition(revealedCardFromPosition.containerType,
								revealedCardFromPosition.col,
								revealedCardFromPosition.row - 1);

			            GiftBoxEnter(gameView.GetGameObjectWithCardId(gameView[pos].id).transform.position);
			            AppUtils.Upload101("solitaire_gamegift_show", "", "", "", true);

						}
					}

					// Saves the new reveal count and gift box flag so a resumed game neither
					// repeats nor loses the gift box.
					ChangeData();
					break;
				}
			case GameView.EventType.ConcatCardBegin:
				if (currentState == State.RunningPreparing)
				{
					ChangeState(State.RunningPlaying);
				}
				break;
			case GameView.EventType.ConcatCardEnd:
				{
					// The sound plays only while playing, but move count, score and save below run
					// for every ConcatCardEnd.
					if (currentState == State.RunningPlaying)
					{
						if (((MoveData)data).toPosition.containerType == ContainerType.FOUNDATION)
						{
							if (gameView.currentState != GameView.State.AutoCollecting)
							{
								soundManager.PlayAudio(4, "score_collect_" + (mIndexAudioCollect++ % 10 + 1));
							}
						}
						else
						{
							soundManager.PlayAudio(1, "concat&draw");
						}
					}
					UpdateMoveCount(1);
					UpdateScoreOnMove(((MoveData)data).fromPosition, ((MoveData)data).toPosition, false);

					// A finished table is checked before auto-collect and auto-collect before dead
					// end, so a win never also reports a dead end.
					SaveData();
					if (gameView.isFinished)
					{
						OnGameFinished();
					}
					else if (gameView.isAutoCollectable)
					{
						OnGameAutoSolvable();
					}
					else if (gameView.isDeadEnd)
					{
						OnGameDeadEnd();
					}
					break;
				}
			case GameView.EventType.ConcatCardAndRevealEnd:
				UpdateMoveCount(1);
				SaveData();
				UpdateScoreOnMove(((MoveData)data).fromPosition, ((MoveData)data).toPosition, false);
				if (gameView.isFinished)
				{
					OnGameFinished();
				}
				else if (gameView.isAutoCollectable)
				{
					OnGameAutoSolvable();
				}
				else if (gameView.isDeadEnd)
				{
					OnGameDeadEnd();
				}
				break;
			case GameView.EventType.ConcatCardUsingMagicStickBegin:
				if (currentState == State.RunningPreparing)
				{
					ChangeState(State.RunningPlaying);
				}
				break;
			case GameView.EventType.ConcatCardUsingMagicStickEnd:
				UpdateMoveCount(1);
				// Magic stick moves are scored by their source position through
				// UpdateScoreOnMagicStickMove, not by the regular move table.
				UpdateScoreOnMagicStickMove((CardPosition)data);

				SaveData();
				soundManager.PlayAudio(4, "score_collect_" + (mIndexAudioCollect++ % 10 + 1));

				if (gameView.isFinished)
				{
					OnGameFinished();
				}
				else if (gameView.isAutoCollectable)
				{
					OnGameAutoSolvable();
				}
				else if (gameView.isDeadEnd)
				{
					OnGameDeadEnd();
				}
				gameView.CountDownAutoHint();
				// While the one-key-win flag is set, each finished stick move starts another one,
				// chaining moves until a new deal clears the flag.
				if (DialogGoldFingerController.allowGoldFinger && isOneKeyWinCheating)
				{
					gameView.UseMagicStick(true);
				}
				break;
			case GameView.EventType.UndoRevealCard:
				// Undoing a reveal lowers the count, so the gift box threshold counts net reveals.
				--revealedPokerCount;
				if (currentState == State.RunningPreparing)
				{
					ChangeState(State.RunningPlaying);
				}
				ChangeData();
				break;
			case GameView.EventType.UndoConcatCard:
				// An undo counts as one more move, while its score change reverses the original
				// move.
				UpdateMoveCount(1);
				UpdateScoreOnMove(((MoveData)data).fromPosition, ((MoveData)data).toPosition, true);

				SaveData();
				if (currentState == State.RunningPreparing)
				{
					ChangeState(State.RunningPlaying);
				}
				break;
			case GameView.EventType.DrawCardBegin:
				if (currentState == State.RunningPreparing)
				{
					ChangeState(State.RunningPlaying);
				}
				soundManager.PlayAudio(1, "concat&draw");
				break;
			case GameView.EventType.DrawCardEnd:
				UpdateMoveCount(1);
				SaveData();
				break;
			case GameView.EventType.UndoDrawCard:
				UpdateMoveCount(1);
				SaveData();
				if (currentState == State.RunningPreparing)
				{
					ChangeState(State.RunningPlaying);
				}
				break;
			case GameView.EventType.CelebrateBegin:
				{
					// The skip button starts invisible; after 5 seconds it jumps to half alpha,
					// then pulses to 1 and back to 0.5 over 0.5 seconds each, with a repeat count
					// of -1 passed to ActionRunRepeat.
					Text text = buttonSkipCelebrate.transform.Find("Text").GetComponent<Text>();
					UITextAlphaAccessor alphaAccessor = new UITextAlphaAccessor(text);
					alphaAccessor.alpha = 0;
					buttonSkipCelebrate.gameObject.SetActive(true);
					ActionRunWait actionButtonWait = new ActionRunWait(buttonSkipCelebrate, 5f);
					ActionRunCallFunc actionButtonMaxAlpha = new ActionRunCallFunc(buttonSkipCelebrate, () => alphaAccessor.alpha = 0.5f);
					ActionRunAlphaChangeTo actionButtonToOne = new ActionRunAlphaChangeTo(buttonSkipCelebrate, alphaAccessor, 1f, 0.5f);
					ActionRunAlphaChangeTo actionButtonToHalf = new ActionRunAlphaChangeTo(buttonSkipCelebrate, alphaAccessor, 0.5f, 0.5f);
					ActionRunRepeat actionButtonFade = new ActionRunRepeat(buttonSkipCelebrate, new ActionRunSequence(buttonSkipCelebrate, actionButtonToOne, actionButtonToHalf), -1);
					mActionButtonSkipCelebrate = new ActionRunSequence(buttonSkipCelebrate, actionButtonWait, actionButtonMaxAlpha, actionButtonFade);
					mActionButtonSkipCelebrate.Run();
					break;
				}
			case GameView.EventType.CelebrateEnd:
				// A null action means the skip button already closed the celebration and showed
				// the result dialog, so the end event does nothing.
				if (mActionButtonSkipCelebrate != null)
				{
					gameView.CleanCelebrate();
					HideButtonSkipCelebrate();
					ShowGameResultDialog();
				}
				break;
		}
	}
	/// <summary>
	/// 
	/// </summary>
	/// <param name="origin">World position of the poker card.</param>
	private void GiftBoxEnter(Vector3 origin)
	{
		// A fixed speed of 10 units per second sets the flight time; e.g. a distance of 5 units
		// gives a 0.5 second flight.
		float boxFlyingVelocity = 10f;
		Vector3 endPosition = giftBox.transform.position;
		// Both points have z set to 0 so the distance, and therefore the flight time, ignores
		// depth.
		origin = new Vector3(origin.x, origin.y, 0f);
		endPosition = new Vector3(endPosition.x, endPosition.y, 0f);
		giftBoxTrail.transform.position = origin;
		giftBoxTrail.SetActive(true);
		ActionRunMoveTo actionBoxFly = new ActionRunMoveTo(this,
			giftBoxTrail.transform, endPosition,
			Vector3.Distance(endPosition, giftBoxTrail.transform.position) / boxFlyingVelocity);
		ActionRunSequence actionGiftBoxEnter = new ActionRunSequence(this,
			actionBoxFly,
			new ActionRunCallFunc(this, () =>
		{
			giftBoxFireworks.transform.position = giftBoxTrail.transform.position;
			// Switching objects off and on again restarts their effects and animations even if
			// they were still active.
			giftBoxFireworks.SetActive(false);
			giftBoxFireworks.SetActive(true);

			giftBox.SetActive(false);
			giftBox.SetActive(true);
		}),
			new ActionRunCallFunc(this, () =>
		{
			giftBoxTrail.SetActive(false);
		}));
		actionGiftBoxEnter.Run();
	}

	private void ChangeState(State nextState)
	{
		switch (nextState)
		{
			case State.RunningPreparing:
				StopTimer();
				UpdateButtonMagicStickState();
				break;
			case State.RunningPlaying:
				// A play is counted only on the first move of a fresh standard deal, when the
				// timer is still under FLOAT_MIN; a resumed game restores its time and is not
				// counted again.
				if (scoringMethod == ScoringMethod.STANDARD && mTimer.elapsedTime < FLOAT_MIN)
				{
					// Daily challenges are always counted as one-card games.
					if (Prefs.Instance.GetInt("cur_draw_mode") == 1 || mode == Mode.DailyChallenge)
					{
						Prefs.Instance.SetInt("one_card_count_all", Prefs.Instance.GetInt("one_card_count_all") + 1);
					}
					else
					{
						Prefs.Instance.SetInt("three_cards_count_all", Prefs.Instance.GetInt("three_cards_count_all") + 1);
					}
					Prefs.Instance.SetInt("all_play_count", Prefs.Instance.GetInt("all_play_count") + 1);
				}
				StartTimer();
				AppUtils.Upload101WithTab("solitaire_game_begin", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				AppUtils.Upload103WithTab("solitaire_game_begin", "", StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				break;
			case State.RunningEnd:
				buttonAutoCollect.gameObject.SetActive(false);
				soundManager.StopAudio(6);
				StopTimer();
				// SummarizeScore is called before the timer is read again, with the timer stopped
				// just above, so the uploaded score matches the result dialog.
				AppUtils.Upload101WithTab("solitaire_game_win", SummarizeScore().ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				AppUtils.Upload103WithTab("solitaire_game_win", SummarizeScore().ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				AppUtils.Upload101WithTab("solitaire_win_time", Mathf.FloorToInt(mTimer.elapsedTime).ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				AppUtils.Upload101WithTab("solitaire_win_move", moveCount.ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				// Upload cardsId of winning unused magic stick.
				if (!mHasUsedMagicStick && mLastInitGameData is NumberedBasicGameData)
				{
					AppUtils.Upload101WithTab("solitaire_win_cards", (mLastInitGameData as NumberedBasicGameData).gameNumber.ToString(), StatCode.GetTab(mode, scoringMethod, mLastInitGameData.drawCount));
				}
				break;
		}
		// The state is assigned last, so the transition code above still sees the previous state.
		currentState = nextState;
	}

	private void HideButtonSkipCelebrate()
	{
		gameView.SkipCelebrate();
		// Stopping and clearing the action also marks the celebration as handled for the
		// CelebrateEnd check.
		mActionButtonSkipCelebrate.Stop();
		mActionButtonSkipCelebrate = null;
		buttonSkipCelebrate.gameObject.SetActive(false);
	}

	private void ShowGameResultDialog()
	{
		// Uses the prefab loaded in Awake and fills the dialog from this game's final values.
		DialogGameResultController dialog = DialogManager.Instance.ShowDialog(prefabDialogGameResult) as DialogGameResultController;
		dialog.move = moveCount;
		dialog.timeSecs = Mathf.FloorToInt(mTimer.elapsedTime);
		dialog.isNewBestScore = mIsNewBest;
		dialog.score = SummarizeScore();    // 最终成绩加上时间加成后的分数。
		dialog.scoringMethod = scoringMethod;
		dialog.game = this;
	}

	private void UpdateRecordStatics(bool isOneCard)
	{
		// All five Prefs keys share one prefix per draw mode, so one-card and three-card records
		// never mix.
		string countKey = isOneCard ? "one_card_count_win" : "three_cards_count_win";
		string scoreKey = isOneCard ? "one_card_best_score" : "three_cards_best_score";
		string movesKey = isOneCard ? "one_card_fewest_moves" : "three_cards_fewest_moves";
		string timeKey = isOneCard ? "one_card_shortest_time" : "three_cards_shortest_time";
		string playKey = isOneCard ? "one_card_time_played" : "three_cards_time_played";

		Prefs.Instance.SetInt(countKey, Prefs.Instance.GetInt(countKey) + 1);

		int recordScore = Prefs.Instance.GetInt(scoreKey);
		int recordMoves = Prefs.Instance.GetInt(movesKey);
		int recordTime = Prefs.Instance.GetInt(timeKey);
		int time = Mathf.FloorToInt(mTimer.elapsedTime);
		int score = SummarizeScore();

		// Best score, fewest moves and shortest time change only when the new value beats the
		// stored one, while the count and total played time always grow.
		if (score > recordScore)
		{
			Prefs.Instance.SetInt(scoreKey, score);
		}

		if (moveCount < recordMoves)
		{
			Prefs.Instance.SetInt(movesKey, moveCount);
		}

		if (time < recordTime)
		{
			Prefs.Instance.SetInt(timeKey, time);
		}

		Prefs.Instance.SetInt(playKey, Prefs.Instance.GetInt(playKey) + time);
	}

	public void UpdateDeadStatics()
	{
		// 开局点击死局，不计数
		if (currentState == State.RunningPreparing && mTimer.elapsedTime < FLOAT_MIN)
		{
			return;
		}

		// A dead end ends the current win streak that OnGameFinished builds up.
		Prefs.Instance.SetInt("win_steal_count", 0);

		int time = Mathf.FloorToInt(mTimer.elapsedTime);
		string playKey = gameView.maxDrawCount == 1 || mode == Mode.DailyChallenge ? "one_card_time_played" : "three_cards_time_played";

		Prefs.Instance.SetInt(playKey, Prefs.Instance.GetInt(playKey) + time);
	}

	private void OnGameFinished()
	{
		// Records and the win streak are kept only for standard scoring; Vegas wins skip them.
		if (scoringMethod == ScoringMethod.STANDARD)
		{
			if (gameView.maxDrawCount == 1 || mode == Mode.DailyChallenge)
			{
				UpdateRecordStatics(true);
			}
			else
			{
				UpdateRecordStatics(false);
			}

			// Increments the running win streak and raises the stored best streak when it is
			// passed, e.g. best 4 and a fifth win in a row stores 5.
			int count = Prefs.Instance.GetInt("win_steal_count") + 1;
			Prefs.Instance.SetInt("win_steal_count", count);

			if (count > Prefs.Instance.GetInt("win_steal_count_best"))
			{
				Prefs.Instance.SetInt("win_steal_count_best", count);
			}
		}

		// The final score is computed before ChangeState stops the timer, and it feeds the
		// new-best check below.
		int finalScore = SummarizeScore();

		ChangeState(State.RunningEnd);

		BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
		gameView.ShowCelebrateAnim();

		switch (mode)
		{
			case Mode.Normal:
				// Marks the game as won, so the next StartNewGame deals fresh instead of loading
				// the finished table.
				Prefs.Instance.SetBool("game_is_end", true);

				mIsNewBest = DialogGameResultController.IsNewBest(scoringMethod, finalScore);
				Prefs.Instance.SetInt("win_count", Prefs.Instance.GetInt("win_count") + 1);
				if (mIsNewBest)
				{
					Prefs.Instance.SetInt(Prefs.GetBestScoreKey(scoringMethod), finalScore);
				}

				if (scoringMethod == ScoringMethod.VEGAS_CUMULATIVE)
				{
					// Stores the raw score without a time bonus, which the next cumulative Vegas
					// game uses as its starting point.
					Prefs.Instance.SetInt("vegas_cumulative_score", score);
				}

				// Only the first item whose win count is reached is granted per win; the award
				// dialog for it appears after the next deal.
				WinnableThemeConfig.WinnableItem[] winnableItems = ThemeLocalConfigReader.GetItemsReachWinCount();
				if (winnableItems.Length > 0)
				{
					_redeemBean = ThemeParser.GetBean(winnableItems[0].id);
					Prefs.Instance.SetInt("unseen_new_backdrop_count", Prefs.Instance.GetInt("unseen_new_backdrop_count") + 1);
					OwnedItems.GetInstance().SetOwnedCount(winnableItems[0].id, 1);
					OwnedItems.GetInstance().OutputToPrefs();

					AppUtils.Upload101("solitaire_background_unlock", "", "2", winnableItems[0].tab);
				}

				// When last data is New User Round data, upload statistics.
				if (mLastInitGameData is PresetTableauCardsGameData)
				{
					var stepStr = ((mLastInitGameData as PresetTableauCardsGameData).presetIndex + 1).ToString();
					AppUtils.Upload101("solitaire_newplayer_round", "", stepStr, 1);
				}
				Prefs.Instance.Save();
				AppUtils.UACTrackEvent("solitaire_game_win", 3);
				break;
			case Mode.DailyChallenge:
				mIsNewBest = DialogGameResultController.IsNewBest(scoringMethod, finalScore);
				if (mIsNewBest)
				{
					Prefs.Instance.SetInt(Prefs.GetBestScoreKey(scoringMethod), finalScore);
				}
				Prefs.Instance.SetInt("win_count", Prefs.Instance.GetInt("win_count") + 1);

				var dailyWinnableItems = ThemeLocalConfigReader.GetItemsReachWinCount();
				if (dailyWinnableItems.Length > 0)
				{
					_redeemBean = ThemeParser.GetBean(dailyWinnableItems[0].id);
					Prefs.Instance.SetInt("unseen_new_backdrop_count", Prefs.Instance.GetInt("unseen_new_backdrop_count") + 1);
					OwnedItems.GetInstance().SetOwnedCount(dailyWinnableItems[0].id, 1);
					OwnedItems.GetInstance().OutputToPrefs();

					AppUtils.Upload101("solitaire_background_unlock", "", "2", dailyWinnableItems[0].tab);
				}
				Prefs.Instance.Save();

				AppUtils.UACTrackEvent("solitaire_game_win", 3);
				break;
		}
	}

	private void OnGameAutoSolvable()
	{
		if (gameView.currentState == GameView.State.Running)
		{
			// The auto-collect button appears only while the view is in its normal running state.
			buttonAutoCollect.gameObject.SetActive(true);
		}
	}

	private void OnGameDeadEnd()
	{
		// A dead end offers a magic stick first; dead-end statistics are recorded only when no
		// stick or video stick is left.
		if (magicStickCount > 0 || magicStickVideo > 0)
		{
			GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseMagic");
			DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseMagicController;
			dialog.game = this;
			if (magicStickCount > 0)
			{
				dialog.type = DialogUseMagicController.Type.HintUseMagicStick;
			}
			else
			{
				dialog.type = DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick;
			}
			dialog.stickCount = magicStickCount;
		}
		else
		{
			UpdateDeadStatics();
			if (mode == Mode.Normal)
			{
				DialogTwoButtonsController.Show("NO USEFUL MOVE DETECTED.", "NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN, "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW,
					(DialogController dialog) =>
					{
						Game.StartGameReturn ret = StartNewGame(true);
						if (ret != null)
						{
							AppUtils.Upload101("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
							AppUtils.Upload103("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
						}
					},
					(DialogController dialog) =>
					{
						Game.StartGameReturn ret = RestartGame();
						if (ret != null)
						{
							AppUtils.Upload101("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
							AppUtils.Upload103("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
						}
					});
			}
			else
			{
				DialogTwoButtonsController.Show("NO USEFUL MOVE DETECTED.", "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW, "CANCEL", DialogTwoButtonsController.ButtonColor.GREEN,
				(DialogController dialog) =>
				{
					Game.StartGameReturn ret = RestartGame();
					if (ret != null)
					{
						AppUtils.Upload101("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
						AppUtils.Upload103("solitaire_game_open", "", "2", StatCode.GetTab(mode, ret.scoringMethod, ret.drawCount));
					}
				},
				null);

			}
		}
		// When last data is New User Round data, upload statistics.
		if (mLastInitGameData is PresetTableauCardsGameData)
		{
			var stepStr = ((mLastInitGameData as PresetTableauCardsGameData).presetIndex + 1).ToString();
			AppUtils.Upload101("solitaire_newplayer_round", "", stepStr, 0);
		}
	}

	private void OnSecChanged(Timer timer)
	{
		SetTimeText(Mathf.FloorToInt(timer.elapsedTime));

		// The wing box appears once, when the floored time hits exactly 120 seconds, for players
		// who see ads and do not have infinite sticks.
		if (gameView.currentState == GameView.State.Running &&
			Mathf.FloorToInt(timer.elapsedTime) == 120 &&
			!AdManager.GetInstance().IsAdEvaded() &&
			magicStickCount < DialogUseMagicController.INFINITE_STICK_COUNT)
		{
			ShowWingBox();
		}
	}

	private void ShowWingBox()
	{
		wingBox.SetActive(true);
		wingBox.transform.Find("Button").gameObject.SetActive(true);
		RectTransform rt = wingBox.GetComponent<RectTransform>();
		// Both offsets are set to the saved start value, then the animation plays from its first
		// frame.
		rt.offsetMax = rt.offsetMin = mInitOffsetWingBox;
		wingBox.GetComponent<Animator>().Play("MoveAcrossScreen", -1, 0f);
	}

	public void OnClickGiftBox()
	{

		AppUtils.Upload101("solitaire_gamegift_click", "", "", giftBoxType == DialogGiftBox.GiftType.Coins ? 1 : 2, true);

		giftBox.SetActive(false);
		giftBoxTrail.SetActive(false);
		giftBoxFireworks.SetActive(false);

		GameObject prefabGiftBox = DialogManager.Instance.LoadDialog("DialogGiftBox");
		DialogGiftBox dialog = DialogManager.Instance.ShowDialog(prefabGiftBox) as DialogGiftBox;
		dialog.giftType = giftBoxType;
		dialog.giftData = giftBoxCoins;
		dialog.aquireReward = () =>
		{
			// The single reward sets "gb_s" on the first coin collection, which switches later
			// coin boxes to the smaller random amounts.
			if (giftBoxType == DialogGiftBox.GiftType.Coins)
			{
				if (!Prefs.Instance.GetBool("gb_s"))
				{
					Prefs.Instance.SetBool("gb_s", true);
				}
				ResourceController.GetInstance().GainCoins(giftBoxCoins, true, 10);
			}
			else
			{
				GainMagicStick(true);
			}
		};

		dialog.aquireDoubleReward = () =>
		{
			if (giftBoxType == DialogGiftBox.GiftType.Coins)
			{
                if (!Prefs.Instance.GetBool("gb_s"))
                {
                    Prefs.Instance.SetBool("gb_s", true);
                }
				// The doubled reward pays twice the coins, e.g. a 250-coin box pays 500, or gives
				// two sticks instead of one.
				ResourceController.GetInstance().GainCoins(giftBoxCoins * 2, true, 10);
			}
			else
			{
				GainMagicStick(true);
				GainMagicStick(true);
			}
		};

		// Play time pauses while the gift box dialog is open; OnDialogGiftBoxDismiss restarts the
		// timer when it closes.
		mTimer.StopTimer();

		dialog.onDialogEvent += OnDialogGiftBoxDismiss;

	}

	public void OnClickDailyChallengePrompt()
	{
		var prefabComp = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
		var dialogComp = DialogManager.Instance.ShowDialog(prefabComp) as DialogDailyChallengeController;
		dialogComp.game = this;

		AppUtils.Upload101WithEntrance("solitaire_daily_enter", "", "2");
	}

	public void OnClickButtonWingBox()
	{
		if (gameView.currentState == GameView.State.Running)
		{
			GameObject prefabComp = DialogManager.Instance.LoadDialog("DialogUseMagic");
			DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefabComp) as DialogUseMagicController;
			dialog.game = this;
			dialog.stickCount = magicStickCount;
			dialog.type = DialogUseMagicController.Type.WingBoxWatchVideoAndGetMagicStick;
			dialog.onDialogEvent += (DialogController sender, DialogController.EventType etype) =>
			{
				if (etype == DialogController.EventType.AnimateDismissFinish)
				{
					// The wing box animation is frozen while the dialog is open and resumes after
					// it closes, unless the video has already hidden the box.
					wingBox.GetComponent<Animator>().speed = 1f;
				}
			};
			dialog.onVideoFinished = () =>
			{
				wingBox.SetActive(false);
			};
			wingBox.GetComponent<Animator>().speed = 0f;
			AppUtils.Upload101WithEntrance("solitaire_flybox_click");
		}
	}

	public void OnClickButtonGoldFinger()
	{
		if (DialogGoldFingerController.allowGoldFinger)
		{
			// The window starts at the first tap; taps within 2 seconds of it count up, and a
			// later tap resets to 0 without counting. E.g. taps at 0.0, 0.4, 0.9 and 1.5 seconds
			// reach 4 and open the dialog.
			if (clickCount == 0)
			{
				firstClickTime = Time.realtimeSinceStartup;
			}

			if (Time.realtimeSinceStartup - firstClickTime > 2f)
			{
				clickCount = 0;
			}
			else
			{
				clickCount++;
			}

			if (clickCount == 4)
			{
				clickCount = 0;
				GameObject prefabComp = DialogManager.Instance.LoadDialog("DialogGoldFinger");
				DialogGoldFingerController dialog = DialogManager.Instance.ShowDialog(prefabComp) as DialogGoldFingerController;
				dialog.game = this;
			}
		}
	}

	public void OneKeyDeadend()
	{
		OnGameDeadEnd();
	}

	public void OneKeyWin()
	{
		// The flag makes each finished stick move start another, see ConcatCardUsingMagicStickEnd.
		isOneKeyWinCheating = true;
		gameView.UseMagicStick(true);
	}

	public void GainMagicStick(bool animated)
	{
		magicStickCount++;
		// Animated gains come from the gift box and leave magicStickVideo unchanged; the other
		// path uses up one video stick.
		if (animated)
		{
			Transform tfImgFWD = buttonMagicStick.transform.Find("Image");
			tfImgFWD.gameObject.SetActive(true);
			tfImgFWD.GetComponent<Animator>().Play("Shining", -1, 0f);
		}
		else
		{
			magicStickVideo--;
		}
		ChangeData();
		UpdateButtonMagicStickState();
	}

	private void ResetTimer(float secs = 0f)
	{
		// Resetting writes 0 to "ingame_time" in Normal mode before the label is refreshed;
		// SetTimeText then writes the reset value again.
		mTimer.ResetTimer(secs);
		if (mode == Mode.Normal)
		{
			Prefs.Instance.SetInt("ingame_time", 0);
		}
		SetTimeText(Mathf.FloorToInt(mTimer.elapsedTime));
	}

	private void StartTimer()
	{
		mTimer.StartTimer();
		SetTimeText(Mathf.FloorToInt(mTimer.elapsedTime));
	}

	private void StopTimer()
	{
		mTimer.StopTimer();
	}

	private void SetTimeText(int secs)
	{
		if (mode == Mode.Normal)
		{
			Prefs.Instance.SetInt("ingame_time", secs);
		}
		// Formats minutes and seconds, e.g. 125 seconds shows "02:05"; a game of 100 minutes or
		// more shows three-digit minutes.
		timeText.text = string.Format("{0:D2}:{1:D2}", secs / 60, secs % 60);
	}

	private void ResetMoveCount(int initCount = 0)
	{
		moveCount = initCount;
		if (mode == Mode.Normal)
		{
			// Only Normal games keep moves, score and time in Prefs, which SetStaticData reads on
			// resume.
			Prefs.Instance.SetInt("ingame_movecount", moveCount);
		}
		SetMoveCountText(moveCount);
	}

	private void UpdateMoveCount(int delta)
	{
		moveCount += delta;
		if (mode == Mode.Normal)
		{
			Prefs.Instance.SetInt("ingame_movecount", moveCount);
		}
		SetMoveCountText(moveCount);
	}

	private void ResetScore(int initScore = 0)
	{
		score = initScore;
		if (mode == Mode.Normal)
		{
			Prefs.Instance.SetInt("ingame_score", score);
		}
		SetScoreText(score);
	}

	private void UpdateScore(int delta)
	{
		score += delta;
		if (mode == Mode.Normal)
		{
			Prefs.Instance.SetInt("ingame_score", score);
		}
		SetScoreText(score);
	}

	private void SetMoveCountText(int count)
	{
		moveCountText.text = string.Format("MOVE: {0}", count);
	}

	private void SetScoreText(int score)
	{
		if (scoringMethod == ScoringMethod.STANDARD)
		{
			scoreText.text = string.Format("SCORE: {0}", score);
		}
		else
		{
			// Vegas scores show a dollar sign, e.g. -52 shows "SCORE: $-52".
			scoreText.text = string.Format("SCORE: ${0}", score);
		}
	}

	/// <summary>
	/// 计算"成绩".
	/// 标准模式计分：成绩=实时分数+时间加成。
	/// 维加斯计分：成绩=实时分数。
	/// </summary>
	/// <returns>成绩.</returns>
	private int SummarizeScore()
	{
		switch (scoringMethod)
		{
			case ScoringMethod.STANDARD:
				{
					// 时间加分
					float time = Mathf.Floor(mTimer.elapsedTime);
					time = Mathf.Max(time, 10);   // 限制时间越短分数加成提高。最短10秒。
					return score + Mathf.RoundToInt(400000000f / time / time + 1500000f / moveCount);
				}
			case ScoringMethod.VEGAS:
			case ScoringMethod.VEGAS_CUMULATIVE:
			default:
				return score;
		}
	}

	private void UpdateButtonMagicStickState()
	{
		// Both stick buttons stay usable while a stick or the video stick remains.
		bool isInteractable = (magicStickCount > 0 || magicStickVideo > 0);
		buttonMagicStick.interactable = isInteractable;
		buttonMagicStickLeft.interactable = isInteractable;
	}

	/// <summary>
	/// Updates the score when making move.
	/// </summary>
	/// <param name="fromPosition">From container type.</param>
	/// <param name="toPosition">To container type.</param>
	/// <param name="isReversed">If set to <c>true</c> is reversed (Undo operation).</param>
	private void UpdateScoreOnMove(CardPosition fromPosition, CardPosition toPosition, bool isReversed)
	{
		switch (scoringMethod)
		{
			case ScoringMethod.STANDARD:
				{
					// Standard deltas are scaled by 10: deck to foundation +150, tableau to
					// foundation +100, deck to tableau +50, any other source to tableau -100; an
					// undo applies the negated value.
					int scoreDelta = 0;
					if (toPosition.containerType == ContainerType.FOUNDATION)
					{
						if (fromPosition.containerType == ContainerType.DECK)
						{
							scoreDelta = 15 * 10;
						}
						else if (fromPosition.containerType == ContainerType.TABLEAU)
						{
							scoreDelta = 10 * 10;
						}
					}
					else if (toPosition.containerType == ContainerType.TABLEAU)
					{
						if (fromPosition.containerType == ContainerType.DECK)
						{
							scoreDelta = 5 * 10;
						}
						else if (fromPosition.containerType == ContainerType.TABLEAU)
						{
							// A tableau-to-tableau move scores 50 only when the moved card's
							// concat count is 1 after the move; on undo the card is back at
							// fromPosition, so a count of 0 is checked there instead.
							if (gameView.GetConcatCount(isReversed ? gameView[fromPosition].id : gameView[toPosition].id) == (isReversed ? 0 : 1))
							{
								scoreDelta = 5 * 10;
							}
						}
						else
						{
							scoreDelta = -10 * 10;
						}
					}
					UpdateScore(isReversed ? -scoreDelta : scoreDelta);
					break;
				}
			case ScoringMethod.VEGAS:
			case ScoringMethod.VEGAS_CUMULATIVE:
				int delta = 0;
				// Vegas pays +5 for each card entering the foundation and -5 for each card leaving
				// it, and an undo reverses either.
				if (fromPosition.containerType != ContainerType.FOUNDATION
					&& toPosition.containerType == ContainerType.FOUNDATION)
				{
					delta = 5;
				}
				else if (fromPosition.containerType == ContainerType.FOUNDATION
					&& toPosition.containerType != ContainerType.FOUNDATION)
				{
					delta = -5;
				}
				UpdateScore(isReversed ? -delta : delta);
				break;
		}
	}

	private void UpdateScoreOnMagicStickMove(CardPosition fromPosition)
	{
		switch (scoringMethod)
		{
			case ScoringMethod.STANDARD:
				{
					int scoreDelta = 0;
					// Stick moves add 15 from the deck and 10 from the tableau, without the
					// scaling by 10 that UpdateScoreOnMove uses.
					if (fromPosition.containerType == ContainerType.DECK)
					{
						scoreDelta = 15;
					}
					else if (fromPosition.containerType == ContainerType.TABLEAU)
					{
						scoreDelta = 10;
					}
					UpdateScore(scoreDelta);
					break;
				}
			case ScoringMethod.VEGAS:
			case ScoringMethod.VEGAS_CUMULATIVE:
				int delta = 5;
				UpdateScore(delta);
				break;
		}
	}

	public void OnClickButtonGame()
	{
		bool isDailyChallenge = (mode == Mode.DailyChallenge);
		GameObject gameDialog = DialogManager.Instance.LoadDialog("DialogGameMenu");
		DialogGameController dialog = DialogManager.Instance.ShowDialog(gameDialog) as DialogGameController;
		dialog.game = this;
		if (isDailyChallenge)
		{
			dialog.ShowDailyChallengeLayout();
		}

		soundManager.PlayAudio(5, "btn_game&btn_settings");
		AppUtils.Upload101WithTab("solitaire_bottom_click", "", 1);
	}

	public void OnClickButtonThemes()
	{
		// Refresh immediately.
		ThemeStore.Instance.RequestRefreshAll();
		GameObject prefab = DialogManager.Instance.LoadDialog("DialogPickTheme");
		DialogPickThemeController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogPickThemeController;
		// Tells the theme dialog which game to act on; the unseen-theme count is cleared and
		// published below so badges elsewhere refresh.
		dialog.GetComponent<DialogPickThemeController>().game = this;

		soundManager.PlayAudio(5, "btn_game&btn_settings");
		AppUtils.Upload101WithTab("solitaire_bottom_click", "", 2);

		Prefs.Instance.SetInt("unseen_new_theme_count", 0);
		Prefs.Instance.Save();
		Notification.Publisher.Instance.Publish("unseen_theme_change");
	}

	public void OnClickButtonSkipCelebrate()
	{
		// Does nothing once the celebration has been closed, so the result dialog opens once per
		// win.
		if (mActionButtonSkipCelebrate != null)
		{
			gameView.CleanCelebrate();
			HideButtonSkipCelebrate();
			ShowGameResultDialog();
		}
	}

	/// <summary>
	/// Adjust Camera Size and Position to make all UI display inside the designed screen area.
	/// 
	/// Designed screen 1080x1920 pixel.
	/// </summary>
	private void AdjustMainCameraToFit()
	{
		float screenRatio = (float)Screen.width / (float)Screen.height;
		float originalSize = Camera.main.orthographicSize;
		// Pixels per world unit follow from the current size, e.g. size 9.6 gives 1920 / 9.6 / 2 =
		// 100.
		float pixelsPerUnit = designedHeightPixels / originalSize / 2f;
		// Change size to correct ratio.
		Camera.main.orthographicSize = designedWidthPixels / screenRatio / pixelsPerUnit / 2f;

		float sizeDelta = Camera.main.orthographicSize - originalSize;
		Vector3 cameraPosition = Camera.main.transform.position;
		// Moving down by the size change keeps the top edge of the view in place (y + size stays
		// the same), so any extra height appears at the bottom.
		Camera.main.transform.position = new Vector3(cameraPosition.x, cameraPosition.y - sizeDelta, cameraPosition.z);
	}


	private void HandleMessage(string msg)
	{
		Message m = Message.Obtain(msg);
		switch (m.what)
		{
			case 4402:
				// The payload is JSON with "version_number", "version_name", "detail" and "url"
				// fields.
				var versionInfo = JSON.Parse(m.extra);
				int nativeVersionNumber = m.arg1;
				int latestVersionNumber = versionInfo["version_number"].AsInt;
				// A newer remote version shows an update dialog with the release text, and its
				// right button passes the url on to the host; otherwise a dialog shows the current
				// version name and number.
				if (latestVersionNumber > nativeVersionNumber)
				{
					GameObject prefab = DialogManager.Instance.LoadDialog("DialogScrollText");
					DialogScrollTextController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogScrollTextController;
					// The update dialog cannot be closed with back; only its two buttons close it.
					dialog.backCancelable = false;
					dialog.content = versionInfo["detail"];
					dialog.leftCallback = () => dialog.Dismiss();
					dialog.rightCallback = () =>
					{
						AppUtils.SendHostMessage(4403, 0, 0, versionInfo["url"]);
						dialog.Dismiss();
					};
				}
				else
				{

					GameObject prefab = DialogManager.Instance.LoadDialog("DialogNoUpdate");
					DialogOneButtonController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogOneButtonController;
					string latestVersionName = versionInfo["version_name"];
					dialog.content = string.Format("THIS IS THE LATEST VERSION.\nv{0}({1})", latestVersionName, versionInfo["version_number"].AsInt);
				}
				break;
		}
	}

	public void OnClickBlank()
	{
		menuBarBottom.ChangeHide();
	}

	public void OnClickButtonMode()
	{
		bool isDailyChallenge = (mode == Mode.DailyChallenge);
		GameObject prefab = DialogManager.Instance.LoadDialog("New/ModeView");
		ModeViewController dialog = DialogManager.Instance.ShowDialog(prefab) as ModeViewController;
		dialog.game = this;
		dialog.RenderView(mode == Mode.DailyChallenge);

		soundManager.PlayAudio(5, "btn_game&btn_settings");

	}

	/// <summary>
	/// 检查游戏是否结束，若没有，则生成存档。
	/// </summary>
	/// <returns>true， 结束；
	///  false， 游戏不为空，使用存档，未结束。</returns>
	private bool CheckOver() 
	{
		GameDataBase gameData = CardHistorySaver.Instance.GetData();
		if (gameData == null)
		{
			Debug.Log(">>>无存档");
			return true;
		}
		if (CardHistorySaver.Instance.GetCards() == null)
		{
			return true;
		}
		Debug.Log(">>>读取存档");
		Stack<Operation> opStack = CardHistorySaver.Instance.GetOperations();
		List<CardModel>[][] savedCards = CardHistorySaver.Instance.GetCards();
		// The saved deal replaces the one StartNewGame just generated, so replays and stats refer
		// to the resumed game.
		mLastInitGameData = CardHistorySaver.Instance.GetGameData();

		// The view receives the operation stack and card layout before ContinueGame, which then
		// shows the restored table.
		gameView.SetHistory(opStack, savedCards);
		Debug.Log(gameView);
		return false;
	}

	private void SaveData()
    {
		// Only Normal games are saved; a daily challenge never overwrites the Normal save.
		if (mode == Mode.Normal)
		{
			Debug.Log(">>>保存数据");
			Debug.Log(gameView);
			// Stores the view's current operation history and card models, replacing the earlier
			// save.
			CardHistorySaver.Instance.ChangeData(gameView.GetOperationsHis(), gameView.GetCardModels());
		}
	}

	/// <summary>
	/// 将上一局数据赋值
	/// </summary>
	private void SetStaticData()
	{
		Debug.Log(">>>SetStaticData!!");
		// Daily challenges always start fresh, so nothing is restored for them.
		if (mode == Mode.DailyChallenge)
		{
			return;
		}

		// Values come from the keys that the score, move and time helpers and ChangeData write
		// during Normal play.
		int time = Prefs.Instance.GetInt("ingame_time");
		mTimer.elapsedTime = time;

		int savedScore = Prefs.Instance.GetInt("ingame_score");
		score = savedScore;

		int savedMoveCount = Prefs.Instance.GetInt("ingame_movecount");
		moveCount = savedMoveCount;
		
		SetTimeText(time);
		SetScoreText(savedScore);
		SetMoveCountText(savedMoveCount);

		magicStickCount = Prefs.Instance.GetInt("ingame_magiccount");
		mHasUsedMagicStick = Prefs.Instance.GetBool("ingame_magicuse");
		hasShownGiftBox = Prefs.Instance.GetBool("ingame_showbox");
		magicStickVideo = Prefs.Instance.GetInt("magic_video");
		revealedPokerCount = Prefs.Instance.GetInt("ingame_reveal_count");
	}

	/// <summary>
	/// 数据发生变化时被调用
	/// </summary>
	private void ChangeData()
    {
		// Writes the same keys that SetStaticData reads; the values are set in Prefs but not saved
		// here, so they reach storage with the next Prefs.Save.
		if (mode == Mode.DailyChallenge)
		{
			return;
		}

		Prefs.Instance.SetInt("ingame_magiccount", magicStickCount);
		Prefs.Instance.SetBool("ingame_magicuse", mHasUsedMagicStick);
		Prefs.Instance.SetBool("ingame_showbox", hasShownGiftBox);
		Prefs.Instance.SetInt("magic_video", magicStickVideo);
		Prefs.Instance.SetInt("ingame_reveal_count", revealedPokerCount);
	}
}
