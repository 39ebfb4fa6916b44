/*
 * Runs a two-stage daily reward: Start shows the chest panel, OnClickOpen swaps it for a draw of
 * four rewards, and the first acquired card is stored and redeemed. OnClickExtraReward shows a
 * rewarded video. When the video finishes, three rewards are redrawn with weights shaped by the
 * first card's value, and the second acquired card is redeemed and leaves only the OK button.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogDailyReward : DialogController
{		
	[SerializeField]
	private DrawRewardCard drawRewardCard;
	[SerializeField]
	private GameObject panelChest;
	[SerializeField]
	private GameObject buttonExtraReward;
	[SerializeField]
	private GameObject buttonSkip;
	[SerializeField]
	private GameObject buttonOk;
	[SerializeField]
	private GameObject txCongratulations;

	[SerializeField]
	private GameObject focus2;
	[SerializeField]
	private DragonBones.UnityArmatureComponent chestReady;
	[SerializeField]
	private DragonBones.UnityArmatureComponent chestOpen;
	/// <summary>
	/// Null until the first card is acquired; the acquire handler uses that to tell the first card
	/// from the second, and SecondDrawRewards reads its value.
	/// </summary>
	private RewardCardController firstRewardCard;
	/// <summary>
	/// Lets OnDestroy remove the video listener only if OnClickExtraReward ran.
	/// </summary>
	private bool addedRewardVideoListener = false;

	readonly RewardCardController.Reward[] rewardCandidates = new RewardCardController.Reward[] {
		new RewardCardController.Reward(RewardCardController.RewardType.Coins,1500,7,null),
		new RewardCardController.Reward(RewardCardController.RewardType.Coins,750,8,null),
		new RewardCardController.Reward(RewardCardController.RewardType.Coins,500,9,null),
		new RewardCardController.Reward(RewardCardController.RewardType.Coins,1000,10,null)
	};

	/// <summary>
	/// Lined up by index with rewardCandidates: 1500↔100, 750↔300, 500↔400, 1000↔200, totalling
	/// 1000.
	/// </summary>
	readonly int[] firstProbs = new int[] { 
		100, 300, 400, 200		
	};


	public override bool backCancelable {
		get { return false;}
	}

	protected override void Start ()
	{
		base.Start();
		panelChest.SetActive(true);
		drawRewardCard.gameObject.SetActive(false);
		InitPanelChest();
		InitPanelDraw();
	}

	protected override void OnDestroy ()
	{
		if(addedRewardVideoListener) {
			AdManager.GetInstance().RemoveRewardedVideoListener();
		}

		base.OnDestroy ();
	}

	private void InitPanelDraw() {		
		drawRewardCard.shouldShowUnselectedCards = false;
		txCongratulations.SetActive(false);
		buttonOk.SetActive(false);
		buttonExtraReward.SetActive(true);
		buttonSkip.SetActive(true);

		drawRewardCard.onFocusStartEvent += (RewardCardController a) => {
			// The alpha is reset to 0 first, so the fade always starts from transparent, even on a
			// second focus.
			txCongratulations.SetActive(true);
			RawImage image = txCongratulations.GetComponent<RawImage>();
			image.color = new Color(image.color.r, image.color.g, image.color.b, 0);
			new ActionRunAlphaChangeTo(drawRewardCard,
				new UIRawImageAlphaAccessor(image), 1, 0.8f).Run();
		};

		drawRewardCard.onAquireRewardEvent += (RewardCardController rewardCard) => {
			// Both acquisitions redeem the card; only the second swaps Extra and Skip for OK and
			// moves focus to focus2.
			if(firstRewardCard == null) {
				AppUtils.Upload101WithEntrance("solitaire_dailyreward_get", string.Empty, "1");
				firstRewardCard = rewardCard;
			} else {
				AppUtils.Upload101WithEntrance("solitaire_dailyreward_get", string.Empty, "2");
				buttonOk.SetActive(true);
				buttonExtraReward.SetActive(false);
				buttonSkip.SetActive(false);
				drawRewardCard.focus = focus2;
			}
			RewardCardController.RedeemChestReward(rewardCard.reward);
		};
	}

	private void InitPanelChest() {
		chestOpen.gameObject.SetActive(false);
		chestReady.gameObject.SetActive(true);
		chestReady.gameObject.SetActive(true);
		// Copies the dialog Canvas's sorting layer and order so the armature draws with the
		// dialog; a Canvas must sit on this GameObject.
		chestReady.sortingMode = DragonBones.SortingMode.SortByZ;
		chestReady.sortingLayerName = GetComponent<Canvas>()
			.sortingLayerName;
		chestReady.sortingOrder = GetComponent<Canvas>()
			.sortingOrder;
		chestReady.slotsRoot.transform.Find ("shipin").gameObject.SetActive (false);
	}

	void OnRewardVideoStateChange(AdManager.RewardedVideoState state, int arg1, int arg2, string extra) {
		// Needs firstRewardCard already set, because SecondDrawRewards reads it.
		if (state == AdManager.RewardedVideoState.Finished) {
			// --重获
			txCongratulations.SetActive(false);
			drawRewardCard.Redraw(SecondDrawRewards());
		}
	}

	public void OnClickExtraReward() {
		addedRewardVideoListener = true;
		AdManager.GetInstance().AddRewardedVideoListener(OnRewardVideoStateChange);
		AdManager.GetInstance().ShowRewardedVideo(5);
	}

	public void OnClickOpen() {
		panelChest.SetActive(false);
		drawRewardCard.gameObject.SetActive(true);
		drawRewardCard.InitPanelDrawCards(FirstDrawRewards());
	}

	private RewardCardController.Reward[] FirstDrawRewards() {
		RewardCardController.Reward[] rewards = new RewardCardController.Reward[4];

		RewardCardController.InitRandomState ();

		for (int i = 0; i < rewards.Length; i++) {
			rewards [i] = RewardCardController.GetRandomReward (rewardCandidates, firstProbs);
		}

		return rewards;
	}

	private RewardCardController.Reward[] SecondDrawRewards() {
		int[] probs = new int[4];

		// A first card of 1500 gives weights 0, 1000, 1300, 700, so 1500 cannot repeat.
		if(firstRewardCard.reward.rewardValue == 1500) {
			probs[0] = 0;
			probs[1] = 1000;
			probs[2] = 1300;
			probs[3] = 700;
		} else {
			// Otherwise 1500 keeps 500 and only the candidate matching the first value gets 0; for
			// example, 750 gives 500, 0, 250, 250.
			probs[0] = 500;
			for(int j = 1; j < rewardCandidates.Length; j++) {
				if(rewardCandidates[j].rewardValue == firstRewardCard.reward.rewardValue) {
					probs[j] = 0;
				} else {
					probs[j] = 250;
				}
			}
		}

		RewardCardController.Reward[] rewards = new RewardCardController.Reward[3];
		for(int i = 0; i < rewards.Length; i++) {
			rewards[i] = RewardCardController.GetRandomReward(rewardCandidates, probs);
		}
		return rewards;
	}
}
