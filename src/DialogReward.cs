/*
 * Opens the reward dialog through DialogManager and fills its image and its "You got ..." message
 * from the redeemed type. Coins show the amount in a separate coins object and hide the image.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DialogReward : DialogController
{
	const string PREFABS_NAME = "DialogReward";

	[SerializeField] Image rewardImage;
	[SerializeField] Text rewardMsg;
	[SerializeField] Text coinsCount;
	[SerializeField] GameObject coinsObject;

	public static void Show(RedeemType type, string value)
	{

		GameObject dialogPrefab = DialogManager.Instance.LoadDialog (PREFABS_NAME);
		DialogReward controller = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogReward;
		
		controller.UpdateInfo(type, value);
	}

	void UpdateInfo(RedeemType type, string value)
	{
		string imageName = string.Empty;
		string message = "You got ";
		switch (type)
		{
		case RedeemType.coins:
			imageName = "img_reward_coins";
			message += value + " coins";

			coinsCount.text = value;
			coinsObject.SetActive(true);
			rewardImage.gameObject.SetActive(false);
			break;
		case RedeemType.theme:
			imageName = "img_reward_theme";
			message += "a theme";
			break;
		case RedeemType.backdrop:
			imageName = "img_reward_backdrop";
			message += "a background";
			break;
		case RedeemType.cardback:
			imageName = "img_reward_cardback";
			message += "a cardback";
			break;
		case RedeemType.cardface:
			imageName = "img_reward_cardface";
			message += "a cardface";
			break;
		}
		
		// For a type outside the switch, imageName stays empty, so the load path is just the
		// folder and the message is only "You got ".
		Sprite sprite = Resources.Load<Sprite> (Path.Combine ("Sprites/image", imageName));
		rewardImage.sprite = sprite;
		rewardMsg.text = message;
	}
}
