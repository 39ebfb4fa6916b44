/*
 * Runs the end-of-game dialog: it shows moves, time, score and best score, then leads the player
 * through a treasure chest and a card-draw pick before the next game starts. Control passes from
 * the result panel (OnClickButtonGetReward) to the chest panel (InitPanelReward,
 * OnClickButtonChest), then, after the chest-open animation, to the draw panel, whose picks reach
 * AquireReward through drawRewardCard's event. firstRewardCard is the shared state that tells a
 * first pick from a second one, and it also decides whether a finished rewarded video opens the
 * chest or redraws cards. The new-game buttons go through OnClickButtonNewGame, which may show a
 * rating dialog first, and the paths end in StartNewGame, which starts a Normal game or settles a
 * Daily Challenge win and then dismisses this dialog.
 */
using System;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class DialogGameResultController : DialogController
{
    #region UI
    [SerializeField]
    private Text _textMove;

    [SerializeField]
    private Text _textTime;

    [SerializeField]
    private Text _textScore;

    [SerializeField]
    private Text _textBestScore;
    #endregion

    /// <summary>
    /// When true, InitPanelResult shows the current score as the best score and turns on the
    /// new-record marker.
    /// </summary>
    public bool isNewBestScore;

    /// <summary>
    /// These values are read once in Start through InitPanelResult, so they must be set before
    /// Start runs; later changes are not displayed.
    /// </summary>
    public int move;
    public int timeSecs;
    public int score;
    public ScoringMethod scoringMethod;

    /// <summary>
    /// Set when the chest panel opens. It decides whether tapping the chest first plays a rewarded
    /// video, and whether AquireReward counts the pick as daily-video or free.
    /// </summary>
    private bool mIsVideoNeeded;
    /// <summary>
    /// Computed in Start. When true, the chest gets an extra tag prefab and random reward coins are
    /// scaled by Activity.chestOnWinCoinTimes instead of 1.
    /// </summary>
    private bool usingActivityConfig;
    private GameObject chestReadyTag;

    #region UI
    [SerializeField]
    private RectTransform panelResult;

    [SerializeField]
    private RectTransform panelReward;

    [SerializeField]
    private RectTransform panelDrawReward;

    [SerializeField]
    private GameObject buttonNewGameOfResult;

    [SerializeField]
    private GameObject buttonCompleteOfResult;

    [SerializeField]
    private GameObject buttonGetRewardOfResult;

    [SerializeField]
    private GameObject buttonNewGameOfReward;

    [SerializeField]
    private GameObject buttonCompleteOfReward;

    [SerializeField]
    private GameObject buttonNewGameOfDraw1;

    [SerializeField]
    private GameObject buttonCompleteOfDraw1;

    [SerializeField]
    private GameObject buttonNewGameOfDraw2;

    [SerializeField]
    private GameObject buttonCompleteOfDraw2;

    [SerializeField]
    private DrawRewardCard drawRewardCard;

    /// <summary>
    /// Null until the first card is picked; AquireReward and OnRewardVideoStateChange use it to
    /// tell the first pick from the extra one.
    /// </summary>
    private RewardCardController firstRewardCard;
    #endregion

    /// <summary>
    /// Captured once in Awake, so the daily reward counter is keyed to the day the dialog opened,
    /// not the moment of the pick.
    /// </summary>
    private DateTime mGetRewardDate;

    #region UI
    [SerializeField]
    private GameObject newRecord;
    #endregion

    private UnityArmatureComponent mChestOpen;
    private UnityArmatureComponent mChestReady;

    /// <summary>
    /// False keeps the back key from closing the dialog in the middle of the reward flow.
    /// </summary>
    public override bool backCancelable
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Must be assigned before Start; its mode chooses which buttons appear and what StartNewGame
    /// does.
    /// </summary>
    public Game game { get; set; }

    /// <summary>
    /// Forces the result panel on and the other two off, whatever the prefab's saved state. The
    /// GameWinBegin banner event is paired with GameWinEnd in OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        panelResult.gameObject.SetActive(true);
        panelReward.gameObject.SetActive(false);
        panelDrawReward.gameObject.SetActive(false);

        mGetRewardDate = DateTime.Now;

        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
    }

    protected override void OnDestroy()
    {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinEnd);

        // Drops the rewarded-video listener that the chest or extra-reward buttons may have
        // registered.
        AdManager.GetInstance().RemoveRewardedVideoListener();

        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();

        // Must be computed before InitPanelReward, which reads it when the chest panel opens.
        usingActivityConfig = Activity.isReady && Activity.isInValidTime && Activity.PrecheckChestOnWin();

        SoundManager.GetInstance().PlayAudio(SoundManager.AudioType.Effect, "dialog_show_game_result");

        InitPanelResult();
    }

    private void InitPanelResult()
    {
        panelResult.gameObject.SetActive(true);
        bool hasReward = HasReward();
        // All three buttons are hidden first, so exactly one ends up visible: get-reward when
        // HasReward is true, otherwise new-game for Normal mode or complete for other modes.
        buttonNewGameOfResult.SetActive(false);
        buttonCompleteOfResult.SetActive(false);
        buttonGetRewardOfResult.SetActive(false);
        (hasReward
            ? buttonGetRewardOfResult
            : (game.mode == Game.Mode.Normal ? buttonNewGameOfResult : buttonCompleteOfResult)
        ).gameObject.SetActive(true);

        _textMove.text = string.Format("{0}", move);
        // Minutes and seconds, each padded to two digits; for example, 125 seconds gives 125/60 =
        // 2 and 125%60 = 5, shown as "02:05".
        _textTime.text = string.Format("{0:D2}:{1:D2}", timeSecs / 60, timeSecs % 60);
        // Any scoring method other than STANDARD gets a "$" prefix, for both the score and the
        // best score.
        _textScore.text = scoringMethod == ScoringMethod.STANDARD
            ? string.Format("{0}", score)
            : string.Format("${0}", score);
        // On a new best the current score is shown directly; otherwise the value stored under this
        // scoring method's best-score key is used.
        int bestScore = isNewBestScore ? score : Prefs.Instance.GetInt(Prefs.GetBestScoreKey(scoringMethod));
        _textBestScore.text = scoringMethod == ScoringMethod.STANDARD
            ? string.Format("{0}", bestScore)
            : string.Format("${0}", bestScore);
        newRecord.SetActive(isNewBestScore);
    }

    /// <summary>
    /// Looks up the child objects named ChestReady and ChestOpen. Only the closed chest is shown
    /// until the player taps it.
    /// </summary>
    private void InitPanelReward()
    {
        panelReward.gameObject.SetActive(true);
        mIsVideoNeeded = IsVideoNeeded();
        mChestReady = panelReward.Find("ChestReady").GetComponent<UnityArmatureComponent>();
        mChestOpen = panelReward.Find("ChestOpen").GetComponent<UnityArmatureComponent>();
        mChestReady.gameObject.SetActive(true);
        mChestReady.sortingMode = SortingMode.SortByZ;
        // Copies the dialog Canvas's sorting layer and order so the armature draws inside the
        // dialog rather than behind it.
        mChestReady.sortingLayerName = GetComponent<Canvas>().sortingLayerName;
        mChestReady.sortingOrder = GetComponent<Canvas>().sortingOrder;
        mChestOpen.gameObject.SetActive(false);

        // The "shipin" slot of the closed chest is shown only when a video is needed to open it.
        mChestReady.slotsRoot.transform.Find("shipin").gameObject.SetActive(mIsVideoNeeded);

        if (usingActivityConfig)
        {
            GameObject prefab = Activity.LoadChestOnWinAsset();
            // The activity tag is created under the reward panel, and any Canvas on it is moved to
            // the Dialogs layer at order 100 so it draws above the chest.
            chestReadyTag = Instantiate<GameObject>(prefab, panelReward.transform);
            var canvas = chestReadyTag.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.overrideSorting = true;
                canvas.sortingLayerName = "Dialogs";
                canvas.sortingOrder = 100;
            }
        }
    }

    private void AquireReward(RewardCardController selectedCard)
    {

        // The extra-reward button on the card panel offers a second pick; it stays visible only
        // after the first pick.
        var cardExtraButton = drawRewardCard.transform.Find("Button/ButtonExtra").GetComponent<RectTransform>();

        // First pick: it is remembered, and the extra button is shown together with the first pair
        // of exit buttons. Second pick: the extra button and first pair are hidden and the second
        // pair is shown. Daily Challenge gets the complete button; other modes get new game.
        if (firstRewardCard == null)
        {
            firstRewardCard = selectedCard;
            cardExtraButton.gameObject.SetActive(true);
            buttonCompleteOfDraw1.gameObject.SetActive(game.mode == Game.Mode.DailyChallenge);
            buttonNewGameOfDraw1.gameObject.SetActive(game.mode != Game.Mode.DailyChallenge);
            buttonCompleteOfDraw2.gameObject.SetActive(false);
            buttonNewGameOfDraw2.gameObject.SetActive(false);
        }
        else
        {
            cardExtraButton.gameObject.SetActive(false);
            buttonCompleteOfDraw1.gameObject.SetActive(false);
            buttonNewGameOfDraw1.gameObject.SetActive(false);
            buttonCompleteOfDraw2.gameObject.SetActive(game.mode == Game.Mode.DailyChallenge);
            buttonNewGameOfDraw2.gameObject.SetActive(game.mode != Game.Mode.DailyChallenge);
        }

        RewardCardController.Reward reward = selectedCard.reward;
        // The reward is granted before any stats or counters are written.
        RewardCardController.RedeemChestReward(reward);
        
        if (reward.rewardType == RewardCardController.RewardType.Backdrop)
        {
            // A backdrop unlock also reports a stat with the theme's tab, looked up by the reward
            // value as a string.
            AppUtils.Upload101("solitaire_background_unlock", string.Empty, "3", ThemeParser.GetBean(reward.rewardValue.ToString()).tab, true);
        }


        if (mIsVideoNeeded)
        {
            // The daily count is keyed by a string of the year followed by the two-digit month and
            // day. On a new day the count resets to 1 and the key is updated; on the same day it
            // is incremented.
            string lastTime = Prefs.Instance.GetString("get_reward_time_last");
            string currentTime = string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day);
            if (!lastTime.Equals(currentTime))
            {
                Prefs.Instance.SetInt("get_reward_count_daily", 1);
                Prefs.Instance.SetString("get_reward_time_last", string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day));
            }
            else
            {
                Prefs.Instance.SetInt("get_reward_count_daily", Prefs.Instance.GetInt("get_reward_count_daily")+1);
            }
        }
        else
        {
            Prefs.Instance.SetInt("get_reward_count_free", Prefs.Instance.GetInt("get_reward_count_free") + 1);
        }

        // A single Save persists whichever counter changed.
        Prefs.Instance.Save();
    }

    /// <summary>
    /// Opens the chest: it hides the activity tag, swaps the closed armature for the open one with
    /// the same dialog sorting, and plays the "noc" animation.
    /// </summary>
    private void SwitchToDrawCards()
    {
        if (chestReadyTag != null)
        {
            chestReadyTag.SetActive(false);
        }

        mChestReady.gameObject.SetActive(false);
        mChestOpen.gameObject.SetActive(true);
        mChestOpen.sortingMode = SortingMode.SortByZ;
        mChestOpen.sortingLayerName = GetComponent<Canvas>().sortingLayerName;
        mChestOpen.sortingOrder = GetComponent<Canvas>().sortingOrder;
        mChestOpen.armature.animation.Reset();
        mChestOpen.armature.animation.FadeIn(
            "noc", -1, -1, 0, null, AnimationFadeOutMode.SameLayerAndGroup, false, true, true, true);
        // Disabling the chest button stops further taps from replaying the opening while the
        // animation runs.
        panelReward.Find("ButtonChest").GetComponent<Button>().interactable = false;


        // Waits exactly as long as the "noc" animation, then switches to the card panel.
        ActionRunWait action = new ActionRunWait(
            this,
            mChestOpen.armature.animation.animations["noc"].duration);
        action.doneCallback = (ActionRun) =>
        {
            panelReward.gameObject.SetActive(false);
            panelDrawReward.gameObject.SetActive(true);
            // Subscribing here means picks made on the card panel arrive at AquireReward.
            drawRewardCard.onAquireRewardEvent += AquireReward;

            drawRewardCard.InitPanelDrawCards(
                RewardCardController.CreateRandomRewards(4, usingActivityConfig ? Activity.chestOnWinCoinTimes : 1f));
            drawRewardCard.shouldShowUnselectedCards = false;
            buttonNewGameOfDraw1.SetActive(game.mode == Game.Mode.Normal && firstRewardCard == null);
            // Before any pick, Normal mode shows the new-game button and other modes show the
            // complete button.
            buttonCompleteOfDraw1.SetActive(game.mode != Game.Mode.Normal && firstRewardCard == null);
        };
        action.Run();
    }

    private bool HasReward()
    {
        return true;
    }

    private bool IsVideoNeeded()
    {
        return false;
    }

    /// <summary>
    /// Only a finished video acts, and its listener is removed first. With no card picked yet, the
    /// video was for the chest, so the chest opens; otherwise it was for the extra pick, so three
    /// fresh rewards are dealt.
    /// </summary>
    private void OnRewardVideoStateChange(
        AdManager.RewardedVideoState state, int arg1, int arg2, string extra)
    {
        if (state == AdManager.RewardedVideoState.Finished)
        {
            AdManager.GetInstance().RemoveRewardedVideoListener();

            if (firstRewardCard == null)
            {
                SwitchToDrawCards();
            }
            else
            {
                drawRewardCard.Redraw(RewardCardController.CreateRandomRewards(
                    3,
                    usingActivityConfig ? Activity.chestOnWinCoinTimes : 1));
            }
        }
    }

    /// <summary>
    /// Shows the rating prompt the first time at least 8 hours after install, and the second time
    /// at least 48 hours after that first showing. For example, installed 50 hours ago and never
    /// shown: the count is 0 and 50 - 0 &gt;= 8, so the prompt appears. Otherwise the game starts
    /// at once.
    /// </summary>
    public void OnClickButtonNewGame()
    {
        int hourInstalled = AppUtils.GetAppInstallTimeHour();
        int lastShow = Prefs.Instance.GetInt("rating_guide_last_show");
        hourInstalled -= lastShow;

        int showCount = Prefs.Instance.GetInt("rating_guide_show_count");

        if ((showCount == 0 && hourInstalled >= 8)
            || (showCount == 1 && hourInstalled >= 48))
        {
            // Adding lastShow back passes the total hours since install, not the gap.
            ShowRatingDialog(hourInstalled + lastShow);
        }
        else
        {
            Prefs.Instance.SetBool("game_is_end", false); //是否游戏结束标示 推送用
            StartNewGame();
        }
    }

    private void ShowRatingDialog(int hour)
    {
        // Starts the next game once the rating dialog has finished its dismiss animation.
        DialogController.OnDialogEvent _onDialogEvent = delegate (DialogController sender, EventType etype)
        {
            if (etype == EventType.AnimateDismissFinish)
            {
                StartNewGame();
            }
        };

        var tips = "YOU HAVE PLAYED SOLITAIRE CLASSIC FOR {0} DAYS. DO YOU ENJOY THIS GAME?";
        // Hours are turned into a day count that starts at 1; for example, 50 hours gives 50/24 +
        // 1 = 3.
        int day = hour / 24 + 1;
        DialogController dialog = DialogTwoButtonsController.Show(
            string.Format(tips, day),
            "NOT REALLY", DialogTwoButtonsController.ButtonColor.GREEN,
            "SURE", DialogTwoButtonsController.ButtonColor.YELLOW,
            (DialogController controller)=>
            {
                // Each button callback removes the dismiss handler, so the rating dialog's own
                // close does not start a game; the feedback or store dialog opened next starts it
                // when it closes.
                controller.onDialogEvent -= _onDialogEvent;
                ShowFeedBackDialog();
            },
            (DialogController controller)=>
            {
                controller.onDialogEvent -= _onDialogEvent;
                ShowStoreGuideDialog();
            }
            );
        dialog.onDialogEvent += _onDialogEvent;
        // The showing is recorded right away: the current install-hours value and an incremented
        // count, which OnClickButtonNewGame reads next time.
        int showCount = Prefs.Instance.GetInt("rating_guide_show_count");
        Prefs.Instance.SetInt("rating_guide_last_show", AppUtils.GetAppInstallTimeHour());
        Prefs.Instance.SetInt("rating_guide_show_count", showCount + 1);
        Prefs.Instance.Save();
        AppUtils.Upload101WithTab("solitaire_rate_show", string.Empty, 0);
    }

    /// <summary>
    /// Opens the feedback dialog and starts a new game after it finishes dismissing.
    /// </summary>
    private void ShowFeedBackDialog()
    {
        DialogController.OnDialogEvent _onDialogEvent= delegate (DialogController sender, EventType etype)
        {
            if (etype == EventType.AnimateDismissFinish)
            {
                StartNewGame();
            }
        };

        var prefab = DialogManager.Instance.LoadDialog("DialogFeedBack");
        DialogController _dialog = DialogManager.Instance.ShowDialog(prefab);
        _dialog.onDialogEvent += _onDialogEvent;

        AppUtils.Upload101WithTab("solitaire_feedback_show", string.Empty, 0);
    }

    /// <summary>
    /// Opens the store guide dialog and starts a new game after it finishes dismissing.
    /// </summary>
    private void ShowStoreGuideDialog()
    {
        DialogController.OnDialogEvent _onDialogEvent = delegate (DialogController sender, EventType etype)
        {
            if (etype == EventType.AnimateDismissFinish)
            {
                StartNewGame();
            }
        };
        GameObject guideDialog = DialogManager.Instance.LoadDialog("DialogStoreGuide");
        DialogController _dialog = DialogManager.Instance.ShowDialog(guideDialog);
        _dialog.onDialogEvent += _onDialogEvent;
        AppUtils.Upload101WithTab("solitaire_feedback_show", string.Empty, 0);
    }

    /// <summary>
    /// Moves from the result panel to the chest panel.
    /// </summary>
    public void OnClickButtonGetReward()
    {
        panelResult.gameObject.SetActive(false);
        InitPanelReward();
    }

    /// <summary>
    /// Without a video the chest opens at once; otherwise it opens only when
    /// OnRewardVideoStateChange sees the video finish.
    /// </summary>
    public void OnClickButtonChest()
    {
        if (mIsVideoNeeded)
        {
            AdManager.GetInstance().AddRewardedVideoListener(OnRewardVideoStateChange);
            AdManager.GetInstance().ShowRewardedVideo(int.Parse(StatCode.ENTRANCE_REWARDED_VIDEO_FROM_CHEST));
        }
        else
        {
            SwitchToDrawCards();
        }
    }

    /// <summary>
    /// Plays a rewarded video for the extra pick; OnRewardVideoStateChange redraws the cards when
    /// it finishes.
    /// </summary>
    public void OnClickExtraReward()
    {
        AdManager.GetInstance().AddRewardedVideoListener(OnRewardVideoStateChange);
        AdManager.GetInstance().ShowRewardedVideo(int.Parse(StatCode.ENTRANCE_REWARDED_VIDEO_FROM_RESULT_EXTRA));
    }

    /// <summary>
    /// Skips the base show animation and reports the show-start event directly.
    /// </summary>
    protected override void AnimateShow()
    {
        OnDialogEventImpl(EventType.AnimateShowStart); // No animation.
    }

    /// <summary>
    /// True when no best score is stored for this scoring method, or the stored one is lower. An
    /// equal score is not a new best: a stored 500 against a score of 500 gives false.
    /// </summary>
    public static bool IsNewBest(ScoringMethod scoring, int score)
    {
        bool result;
        string key = Prefs.GetBestScoreKey(scoring);
        if (Prefs.Instance.ContainsKey(key))
        {
            int bestScore = Prefs.Instance.GetInt(key);
            if (bestScore >= score)
            {
                result = false;
            }
            else
            {
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Counts a Daily Challenge win. The total always goes up, but the valid count stops at 7.
    /// Reaching 3, 5 or 7 valid wins sets the matching chest key to 1; for example, going from 4 to
    /// 5 sets daily_chest_5. Returns 1 when the win counted toward the valid total and 0 once the
    /// cap was already reached.
    /// </summary>
    private int FinishDailyChallengeGame()
    {
        int result;
        int totalWinToken = Prefs.Instance.GetInt("total_win_token");
        int validWinToken = Prefs.Instance.GetInt("valid_win_token");
        totalWinToken++;
        string[] key = {"daily_chest_3", "daily_chest_5", "daily_chest_7"};
        int[] winPerChest = {3, 5, 7};
        if (validWinToken < winPerChest[winPerChest.Length - 1])
        {
            validWinToken++;
            result = 1;
            for (int loop = 0; loop < winPerChest.Length; loop++)
            {
                if (validWinToken == winPerChest[loop])
                {
                    Prefs.Instance.SetInt(key[loop], 1);
                    break;
                }
            }
        }
        else
        {
            result = 0;
        }
        // The day's record is stored and written out whatever the token result.
        DailyChallengeRecords.Instance.AddRecord(game.year, game.month, game.day);
        DailyChallengeRecords.Instance.OutputToPrefs();
        Prefs.Instance.SetInt("total_win_token", totalWinToken);
        Prefs.Instance.SetInt("valid_win_token", validWinToken);
        Prefs.Instance.Save();
        return result;
    }

    /// <summary>
    /// Normal mode starts a new game and reports open stats only when the game returns settings.
    /// Daily Challenge records the win and opens the Daily Challenge dialog with the token. Other
    /// modes do nothing here. All cases then dismiss this dialog.
    /// </summary>
    private void StartNewGame()
    {
        switch (game.mode)
        {
            case Game.Mode.Normal:
            {
                var ret = game.StartNewGame(true);
                if (ret != null)
                {
                    AppUtils.Upload101(
                        "solitaire_game_open",
                        string.Empty,
                        "3",
                        StatCode.GetTab(Game.Mode.Normal, ret.scoringMethod, ret.drawCount),
                        true);
                    AppUtils.Upload103(
                        "solitaire_game_open",
                        string.Empty,
                        "3",
                        StatCode.GetTab(Game.Mode.Normal, ret.scoringMethod, ret.drawCount));
                }
                break;
            }
            case Game.Mode.DailyChallenge:
            {
                int token = FinishDailyChallengeGame();
                GameObject prefab = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
                var dialog = (DialogManager.Instance.ShowDialog(prefab)) as DialogDailyChallengeController;
                dialog.game = game;
                dialog.backToStartNewGame = true;
                dialog.AwardOnStart(game.year, game.month, game.day, token);
                break;
            }
        }
        
        Dismiss();
    }
}
