/*
 * Shows four random reward cards when it starts and redeems whichever card is acquired; the dialog
 * reports itself as not cancelable by back.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogDrawRewardController : DialogController
{
	[SerializeField]
	private DrawRewardCard drawRewardCards;

	public override bool backCancelable {
		get { return false; }
	}

	protected override void Start() {
		base.Start ();
		drawRewardCards.onAquireRewardEvent += OnAquireReward;
		drawRewardCards.InitPanelDrawCards (RewardCardController.CreateRandomRewards(4));
	}

	private void OnAquireReward(RewardCardController selectedCard) {
		RewardCardController.RedeemChestReward (selectedCard.reward);
	}
}
