/*
 * Daily-challenge calendar dialog. It lays out a six-week grid of day cells for one month, gives
 * each day a state from past, today or future and whether a record exists, and starts the chosen
 * day's game. A progress bar and three chests track saved valid tokens against thresholds 3, 5 and
 * 7. Opening a chest when the other two are already open resets them all. Callers queue award or
 * selection work before Start, which runs it only after the grid is built and a month is shown. On
 * destroy, an ordinary new game starts unless backToStartNewGame has been cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

public class DialogDailyChallengeController : DialogController
{
	static readonly string[] MONTH_NAMES = {
		"JANUARY",
		"FEBRUARY",
		"MARCH",
		"APRIL",
		"MAY",
		"JUNE",
		"JULY",
		"AUGUST",
		"SEPTEMBER",
		"OCTOBER",
		"NOVEMBER",
		"DECEMBER",
	};
	[SerializeField]
	GameObject grid;
	[SerializeField]
	GameObject monthText;
	[SerializeField]
	Button buttonNextMonth;
	[SerializeField]
	Text textTotalWinToken;
	[SerializeField]
	Button buttonStart;
	[SerializeField]
	RawImage[] chests;
	[SerializeField]
	Image progressBar;
	int currentYear;
	int currentMonth;
	string totalWinTokenPattern;
	/// <summary>
	/// These are the token thresholds for chests 0 to 2. Each chest's saved value under the
	/// matching key indexes chestStateNames: 0 closed, 1 ready, 2 open.
	/// </summary>
	readonly int[] chestRequirements = { 3, 5, 7 };
	readonly string[] chestStateKeys = { "daily_chest_3", "daily_chest_5", "daily_chest_7" };
	readonly string[] chestStateNames = { "DailyChestClose", "DailyChestReady", "DailyChestOpen" };
	/// <summary>
	/// Compared with each animator's current short name hash to count the chests shown open.
	/// </summary>
	readonly int chestOpenStateHash = Animator.StringToHash ("DailyChestOpen");
	GameObject[] allDays;
	GameObject selectedDayItem;
	ActionRun animate;
	[HideInInspector]
	public Game game;

	[HideInInspector]
	public bool backToStartNewGame;

	/// <summary>
	/// Award or selection work requested before Start waits here, because it needs the cloned grid
	/// and a shown month.
	/// </summary>
	Queue<Action> pendingStartQue = new Queue<Action>();
	
	protected override void Awake ()
	{
		base.Awake ();
		// Read before any update overwrites the text, so the designed string keeps serving as the
		// format pattern, with {0} as the total.
		totalWinTokenPattern = textTotalWinToken.text;
	}

	protected override void Start ()
	{
		// Must run first, because every later calendar call indexes allDays.
		CloneGrids ();

		DateTime today = GetToday();
		ShowMonthCalendar(today.Year, today.Month);
		UpdateTotalPanel();
		// Stores the date as year-month-day with a two-digit month and day, and writes prefs only
		// when it differs from the stored value.
		string lastEnterTimeDateKey = "enter_daily_challenge_time_last";
		string lastEnterDate = Prefs.Instance.GetString (lastEnterTimeDateKey);
		DateTime timeNow = DateTime.Now;
		string enterDate = String.Format ("{0}-{1:D2}-{2:D2}", timeNow.Year, timeNow.Month, timeNow.Day);
		if (lastEnterDate != enterDate) {
			Prefs.Instance.SetString (lastEnterTimeDateKey, enterDate);
			Prefs.Instance.Save();
		}

		BannerManager.GetInstance ().InjectEvent (BannerManager.SourceEvent.DialogShown);
		// Runs after the calendar and chests are set up and before base.Start plays the slide-in.
		while (pendingStartQue.Count > 0) {
			pendingStartQue.Dequeue ().Invoke ();
		}

		base.Start ();
	}

	protected override void OnDestroy() {
		BannerManager.GetInstance ().InjectEvent (BannerManager.SourceEvent.DialogHide);

		// OnClickButtonStart clears this flag, so launching a daily game does not also start an
		// ordinary one. The stats upload only when StartNewGame returns an answer.
		if (backToStartNewGame) {
			Game.StartGameReturn answer = game.StartNewGame (false);
			if (answer != null) {
				AppUtils.Upload101 ("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode, answer.scoringMethod, answer.drawCount), true);
			    AppUtils.Upload103 ("solitaire_game_open", string.Empty, "1", StatCode.GetTab (game.mode, answer.scoringMethod, answer.drawCount));
			}
		}

		base.OnDestroy ();
	}

	DateTime GetToday() {
		return DateTime.Today;
	}

	void ShowMonthCalendar(int year, int month) {
		currentYear = year;
		currentMonth = month;
		ShowMonthTitle(month);
		LayoutMonthCalendar();
		UpdateMonthCalendar();

		DateTime today = GetToday();
		// Viewing the current month hides the next-month button, so navigation never goes past it,
		// and preselects today. Any other month clears the selection, which hides the start
		// button.
		if (today.Year == currentYear && today.Month == currentMonth) {
			buttonNextMonth.gameObject.SetActive (false);
			SelectDayItem (GetDayItem (today.Day).gameObject);
		} else {
			buttonNextMonth.gameObject.SetActive (true);
			SelectDayItem (null);
		}
	}

	void ShowMonthTitle(int month) {
		monthText.GetComponent<Text>().text = MONTH_NAMES[month - 1];
	}

	void LayoutMonthCalendar() {
		DateTime firstDay = new DateTime (currentYear, currentMonth, 1);
		int i = 0;
		// DayOfWeek's hash code is its enum value, Sunday 0 to Saturday 6, so it counts the blank
		// leading cells. Example: a 31-day month starting on Wednesday hides cells 0 to 2, numbers
		// cells 3 to 33 as days 1 to 31, and hides cells 34 to 41.
		while (i < firstDay.DayOfWeek.GetHashCode()) {
			allDays [i].transform.Find("DayItem").gameObject.SetActive(false);
			++i;
		}

		int day = 1;
		while (i < firstDay.DayOfWeek.GetHashCode() + DateTime.DaysInMonth(currentYear, currentMonth)) {
			allDays [i].transform.Find("DayItem").gameObject.SetActive(true);
			allDays [i].transform.Find("DayItem").GetComponent<DayItem>().day = day;
			++i;
			day ++;
		}

		for (; i < allDays.Length; ++i) {
			allDays [i].transform.Find("DayItem").gameObject.SetActive(false);
		}
	}

	void UpdateMonthCalendar() {
		DateTime today = GetToday();
		// Current month: days up to and including today are playable unless already recorded, and
		// later days are locked.
		if (today.Year == currentYear && today.Month == currentMonth) {
			for (int day = 1; day <= DateTime.DaysInMonth(currentYear, currentMonth); ++day) {
				DayItem item = GetDayItem(day);
				if (day < today.Day) {
					if (DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, day)) {
						item.state = DayItem.State.ACHIEVED;
					} else {
						item.state = DayItem.State.AVAILABLE;
					}
				} else if (day == today.Day) {
					if (DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, day)) {
						item.state = DayItem.State.ACHIEVED;
					} else {
						item.state = DayItem.State.AVAILABLE;
					}
				} else {
					item.state = DayItem.State.UNAVAILABLE;
				}
			}
		} else if (today.Year < currentYear || (today.Year == currentYear && today.Month < currentMonth)) {
			for (int day = 1; day <= DateTime.DaysInMonth(currentYear, currentMonth); ++day) {
				DayItem item = GetDayItem(day);
				item.state = DayItem.State.UNAVAILABLE;
			}
		} else {
			for (int day = 1; day <= DateTime.DaysInMonth(currentYear, currentMonth); ++day) {
				DayItem item = GetDayItem(day);

				// Past month: recorded days show as achieved, and unrecorded days stay locked
				// rather than playable.
				if (DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, day)) {
					item.state = DayItem.State.ACHIEVED;
				} else {
					item.state = DayItem.State.UNAVAILABLE;
				}
			}
		}
	}

	void UpdateTotalPanel() {
		DateTime today = GetToday();

		int totalWinToken = Prefs.Instance.GetInt("total_win_token");
		textTotalWinToken.text = string.Format(totalWinTokenPattern, totalWinToken);

		int validToken = Prefs.Instance.GetInt("valid_win_token");
		UpdateProgressBar (validToken, chestRequirements [chestRequirements.Length - 1], false);

		for (var i = 0; i < chests.Length; ++i) {
			// Each chest replays its saved state from the start of that state, with no transition.
			chests [i].GetComponent<Animator> ().Play (chestStateNames [Prefs.Instance.GetInt (chestStateKeys [i])], 0, 0.0f);
		}
	}

	void UpdateProgressBar (int itemIndex, int maxItemIndex, bool animated, Action doneCallback = null)
	{
		// Finds the first threshold above itemIndex, or -1 once itemIndex reaches 7. The fill lies
		// proportionally between the previous chest's position, or the bar start, and that chest's
		// position.
		int newPointerIndex = Array.FindIndex (chestRequirements, requirement => itemIndex < requirement);
		float lastIndexProgress = GetProgress (newPointerIndex - 1);
		float newIndexProgress = GetProgress (newPointerIndex);
		int lastRequirement = newPointerIndex > 0 ? chestRequirements [newPointerIndex - 1] : 0;
		int newRequirement = newPointerIndex < 0 ? chestRequirements [chests.Length - 1] : chestRequirements [newPointerIndex];
		// Example: itemIndex 4 finds threshold 5 at index 1 with previous threshold 3, so the fill
		// sits halfway between chest 0 and chest 1. itemIndex 0 gives 0, and 7 or more gives a
		// full bar.
		float endValue = newPointerIndex == -1
			? 1.0f
			: lastIndexProgress + (newIndexProgress - lastIndexProgress) * (itemIndex - lastRequirement) / (newRequirement - lastRequirement);
		if (animated) {
			StartCoroutine (InterpolateProgress (progressBar, progressBar.fillAmount, endValue, 0.5f, doneCallback));
		} else {
			progressBar.fillAmount = endValue;
		}
	}

	IEnumerator InterpolateProgress (Image progressBar, float start, float end, float dt, Action doneCallback)
	{
		var startTime = Time.time;
		progressBar.fillAmount = start;
		// Linear over dt seconds of game time. The loop always runs at least one frame, and the
		// final assignment sets the exact end value before the callback.
		do {
			yield return new WaitForEndOfFrame ();
			progressBar.fillAmount = start + (end - start) * (Time.time - startTime) / dt;
		} while (Time.time - startTime < dt);
		progressBar.fillAmount = end;
		if (doneCallback != null) {
			doneCallback ();
		}
	}

	void OpenChest(int index) {
		int openCount = 0;
		for (int i = 0; i < chests.Length; ++i) {
			if (chests [i].GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).shortNameHash == chestOpenStateHash) {
				++openCount;
			}
		}
		// With three chests, an open count of two means this click ends the cycle: the bar goes to
		// zero, all chests close, and their saved states and valid_win_token reset to 0. Otherwise
		// only this chest opens and is saved as state 2.
		if (openCount == chests.Length - 1) {
			UpdateProgressBar (0, chestRequirements [chestRequirements.Length - 1], false);
			for (int i = 0; i < chests.Length; ++i) {
				chests [i].GetComponent<Animator> ().Play (chestStateNames [0], 0, 0.0f);
			}
			for (int i = 0; i < chestStateKeys.Length; ++i) {
				Prefs.Instance.SetInt (chestStateKeys [i], 0);
			}
			Prefs.Instance.SetInt ("valid_win_token", 0);
		} else {
			chests [index].GetComponent<Animator> ().Play (chestStateNames [2], 0, 0.0f);
			Prefs.Instance.SetInt (chestStateKeys [index], 2);
		}
		Prefs.Instance.Save ();
	}

	float GetProgress (int pointerIndex)
	{
		if (pointerIndex < 0) {
			return 0.0f;
		}
		float totalWidth = progressBar.rectTransform.rect.width;
		// The chest's parent x is measured from the bar's centre, so adding half the width moves
		// the origin to the left edge. Example: width 600 and x 150 give 450 / 600 = 0.75.
		float localX = chests [pointerIndex].transform.parent.localPosition.x + 0.5f * totalWidth;
		float proportion = localX / totalWidth;
		return proportion;
	}

	void CloneGrids() {
		// 42 cells cover six weeks, enough for a 31-day month starting on Saturday (6 + 31 = 37).
		// Cell 0 is the template itself, and the clones share its parent.
		allDays = new GameObject[6 * 7];
		allDays [0] = grid;
		for (int i = 1; i < allDays.Length; ++i) {
			var clone = GameObject.Instantiate (grid, grid.transform.parent);
			allDays [i] = clone;
		}
	}

	DayItem GetDayItem(int dayOfMonth) {
		DateTime firstDay = new DateTime (currentYear, currentMonth, 1);
		// Reverses the layout offset, so LayoutMonthCalendar must already have run for currentYear
		// and currentMonth.
		return allDays [dayOfMonth - 1 + firstDay.DayOfWeek.GetHashCode ()].transform.Find("DayItem").GetComponent<DayItem>();
	}

	public void SelectMostRecentDayItemOnStart(int year, int month, int day) {
		pendingStartQue.Enqueue (() => {
			SelectMostRecentDayItem(year, month, day);
		});
	}

	public void AwardOnStart(int year, int month, int day, int validTokenDelta) {
		pendingStartQue.Enqueue(() => {
			AwardTokenAndChest(year, month, day, validTokenDelta);
		});
	}

	void AwardTokenAndChest(int year, int month, int day, int validTokenDelta) {
		// The saved count already includes validTokenDelta. The bar first shows the count before
		// the award, then animates to it.
		int validToken = Prefs.Instance.GetInt ("valid_win_token");

		DayItem dayItem = GetDayItem(day);
		// The day is set back to available and selected so it can visibly turn to achieved after
		// the 0.5 s wait.
		dayItem.state = DayItem.State.AVAILABLE;
		SelectDayItem(dayItem.gameObject);

		UpdateProgressBar (validToken - validTokenDelta, chestRequirements [chestRequirements.Length - 1], false);
		if (validTokenDelta != 0) {
			for (int i = 0; i < chestRequirements.Length; ++i) {
				// A chest whose threshold the new count hits exactly is shown closed first, then
				// switches to ready once the bar arrives. Example: count 5 with delta 1 shows the
				// bar at 4 and chest 1 closed, then animates to 5 and plays ready on chest 1.
				if (validToken == chestRequirements [i]) {
					chests [i].GetComponent<Animator> ().Play (chestStateNames [0], 0, 0.0f);
				}
			}
		}

		new ActionRunSequence (this, 
			new ActionRunWait (this, 0.5f), 
			new ActionRunCallFunc (this, () => {
				DayItem item = GetDayItem(day);
				item.state = DayItem.State.ACHIEVED;
				// Runs at the end of the cell's achieved animation. A copy of the cell's token
				// flies to the bar head over 1 s with Hermite easing, then is destroyed while the
				// head highlight plays.
				item.onLastFrameOfTurnToAchievedAnim = (DayItem a) => {
					GameObject tokenClone = GameObject.Instantiate (item.transform.Find ("Token").gameObject, transform);
					tokenClone.transform.position = item.transform.Find ("Token").position;
					tokenClone.GetComponent<Image> ().enabled = true;
					// Refreshes the head position before it is read as the flight target.
					progressBar.transform.parent.GetComponent<ProgressBar>().ForceUpdateHeadPosition();
					ActionRunMoveTo move = new ActionRunMoveTo(this, 
						tokenClone.transform, progressBar.transform.parent.Find("ProgressHead").position, 1.0f);
					move.interpolator = Mathfx.Hermite;
					new ActionRunSequence(this,
						move,
						new ActionRunCallFunc(this, () => {
							UnityEngine.Object.Destroy(tokenClone);
							progressBar.transform.parent.GetComponent<ProgressBar>().head.GetComponent<Animator>().Play("HighlightProgressHead", 0, 0.0f);
							new ActionRunSequence(this, 
								new ActionRunWait(this, 0.8f),
								new ActionRunCallFunc(this, () => {
									// After a further 0.8 s, the bar animates only when tokens
									// were gained. In both branches, selection then moves to the
									// nearest playable day.
									if (validTokenDelta != 0) {
										UpdateProgressBar (validToken, chestRequirements [chestRequirements.Length - 1], true, () => {
											for (int i = 0; i < chestRequirements.Length; ++i) {
												if (validToken == chestRequirements [i]) {
													chests [i].GetComponent<Animator> ().Play (chestStateNames [1], 0, 0.0f);
												}
											}
											SelectMostRecentDayItem(year, month, day);
										});
									} else {
										SelectMostRecentDayItem(year, month, day);
									}
								})
							).Run();
						})
					).Run();
				};
				item.TurnToAchieved();
			})
		).Run();
	}

	void SelectMostRecentDayItem(int year, int month, int day) {
		if (currentYear == year && currentMonth == month) {
			DateTime date = new DateTime(year, month, day);
			DayItem dayItem = GetDayItem(day);
			DayItem bestCandidate = null;
			if (dayItem.state == DayItem.State.AVAILABLE) {
				SelectDayItem (dayItem.gameObject);
				bestCandidate = dayItem;
			} else {
				bool keepSearch = true;
				int d = 1;
				// Searches outward one day at a time, checking day - d and then day + d. A hit at
				// day + d replaces one at day - d, so the later day wins ties. The search stops at
				// the first distance with a hit, or once both sides leave the month, and falls
				// back to the given day. Example: day 10 locked, with days 9 and 11 playable,
				// selects 11.
				while (keepSearch && bestCandidate == null) {
					if (day - d >= 1) {
						if (GetDayItem (day - d).state == DayItem.State.AVAILABLE) {
							date = new DateTime (year, month, day - d);
							bestCandidate = GetDayItem (day - d);
						}
						keepSearch = true;
					} else {
						keepSearch = false;
					}
					if (day + d <= DateTime.DaysInMonth (year, month)) {
						if (GetDayItem (day + d).state == DayItem.State.AVAILABLE) {
							date = new DateTime (year, month, day + d);
							bestCandidate = GetDayItem (day + d);
						}
						keepSearch = true;
					}
					++d;
				}
				if (bestCandidate == null) {
					bestCandidate = GetDayItem (day);
				}
				SelectDayItem (bestCandidate.gameObject);
			}
		}
	}

	void SelectDayItem(GameObject dayItemObject) {
		if (selectedDayItem != null) {
			selectedDayItem.GetComponent<DayItem> ().selected = false;
		}
		if (dayItemObject != null) {
			DayItem item = dayItemObject.GetComponent<DayItem> ();
			dayItemObject.GetComponent<DayItem>().selected = true;
			buttonStart.gameObject.SetActive (true);
			// The start button shows for any selected day but is enabled only when that day has no
			// record. The two labels swap to match.
			buttonStart.interactable = !DailyChallengeRecords.Instance.HasRecord(currentYear, currentMonth, item.day);
			buttonStart.transform.Find ("TextComplete").gameObject.SetActive (!buttonStart.interactable);
			buttonStart.transform.Find ("TextStart").gameObject.SetActive (buttonStart.interactable);
		} else {
			buttonStart.gameObject.SetActive (false);
		}
		selectedDayItem = dayItemObject;

	}

	// on raycast target
	public void OnClickButtonDayItem() {
		// this is triggered every time day item is enabled, even when it becomes enabled for scene to initialze
		// so i wrote this check
		if (selectedDayItem == null || selectedDayItem != EventSystem.current.currentSelectedGameObject) {
			// Takes the EventSystem's selected object as the clicked cell, so clicking the cell
			// already selected changes nothing.
			SelectDayItem(EventSystem.current.currentSelectedGameObject);
		}
	}

	public void OnClickButtonPrevMonth() {
		// January steps back to December of the previous year, and next month mirrors this at
		// December.
		if (currentMonth == 1) {
			currentMonth = 12;
			currentYear --;
		} else {
			currentMonth --;
		}
		ShowMonthCalendar(currentYear, currentMonth);
	}

	public void OnClickButtonNextMonth() {
		if (currentMonth == 12) {
			currentMonth = 1;
			currentYear ++;
		} else {
			currentMonth ++;
		}
		ShowMonthCalendar (currentYear, currentMonth);
	}

	public void OnClickButtonStart() {
		// Must be cleared before Dismiss so OnDestroy does not also start an ordinary game.
		backToStartNewGame = false;
		game.StartDailyChallengeGame (currentYear, currentMonth, selectedDayItem.GetComponent<DayItem> ().day);
		Dismiss ();
		AppUtils.Upload101 ("solitaire_game_open", string.Empty, "1", 7, true);
        AppUtils.Upload103 ("solitaire_game_open", string.Empty, "1", 7);
	}

	public void OnClickChest() {
		GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogDrawReward");
		DialogManager.Instance.ShowDialog(dialogPrefab);
		// Finds the clicked chest by matching the EventSystem's selected object. The reward dialog
		// is shown before the chest state changes, and the stat tab is the chest's 1-based number.
		int index = Array.FindIndex (chests, chest => EventSystem.current.currentSelectedGameObject == chest.gameObject);
		OpenChest (index);
		AppUtils.Upload101WithTab ("solitaire_daily_reward", string.Empty, index + 1);
		AppUtils.UACTrackEvent ("solitaire_daily_reward");
	}

	#region Animation Implements

	protected override void AnimateShow ()
	{
		Vector3 dest = transform.position;
		RectTransform rt = GetComponent<RectTransform> ();
		float width = rt.rect.width;
		// Both offsets move by the width, so the dialog keeps its size but starts one width to the
		// right. It then slides back to the saved position over 0.25 s.
		rt.offsetMin = new Vector2 (rt.offsetMin.x + width, rt.offsetMin.y);
		rt.offsetMax = new Vector2 (rt.offsetMax.x + width, rt.offsetMax.y);
		animate = new ActionRunMoveTo (this, transform, dest, 0.25f);
		animate.doneCallback = (ActionRun a) => {
			animate = null;
			OnDialogEventImpl (EventType.AnimateShowFinish);
		};
		animate.Run ();
		// Raised after the move has started. The finish event comes from the move's done callback,
		// which also clears animate.
		OnDialogEventImpl (EventType.AnimateShowStart);
	}

	protected override void AnimateDismiss ()
	{
		RectTransform rt = GetComponent<RectTransform> ();
		float width = rt.rect.width;
		Canvas canvas = GetComponentInParent<Canvas> ();
		// GetComponentInParent checks this object first, so it returns the Canvas added in
		// DialogController.Awake. Dividing the pixel width by its referencePixelsPerUnit gives the
		// world distance to slide right.
		Vector3 dest = new Vector3 (transform.position.x + width / canvas.referencePixelsPerUnit, transform.position.y, transform.position.z);

		animate = new ActionRunMoveTo (this, transform, dest, 0.25f);
		animate.doneCallback = (ActionRun a) => {
			animate = null;
			OnDialogEventImpl (EventType.AnimateDismissFinish);
		};

		OnDialogEventImpl (EventType.AnimateDismissStart);
		animate.Run ();
	}

	#endregion
}
