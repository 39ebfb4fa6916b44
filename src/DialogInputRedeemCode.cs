/*
 * Redeems a code through the host app: it sends the typed code, shows a waiting dialog, and
 * handles the reply string to grant coins or an item, or to show an error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogInputRedeemCode : DialogController
{
    #region UI

    [SerializeField]
    private InputField inputField;

    [SerializeField]
    private Text m_errorMsg;

    #endregion

    private DialogController dialogRequest;

    /// <summary>
    /// Sends the code with message 4104. The result comes back later through
    /// HandleRedeemCodeResult, which closes the waiting dialog.
    /// </summary>
    public void OnClickButtonOk()
    {
        string inputText = inputField.text;
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogRequesting");
        dialogRequest = DialogManager.Instance.ShowDialog(prefab);
        AppUtils.SendHostMessage(4104, 0, 0, inputText);
    }

    /// <summary>
    /// Only message 4298 is handled. arg1 == 1 means success, extra names the RedeemType and arg2
    /// is the amount; on failure extra holds the error text. Enum.Parse throws if extra does not
    /// match a RedeemType name.
    /// </summary>
    public void HandleRedeemCodeResult(string str)
    {
        Message msg = Message.Obtain(str);
        if (msg.what == 4298)
        {
            dialogRequest.Dismiss();
            dialogRequest = null;
            bool success = (msg.arg1 == 1);

            if (success)
            {
                RedeemType type = (RedeemType)Enum.Parse(typeof(RedeemType), msg.extra);
                GrantReward(type, msg.arg2);
            }
            else
            {
                m_errorMsg.text = msg.extra;
            }
        }
    }

    private void GrantReward(RedeemType type, int value)
    {
        if (type == RedeemType.coins)
        {
            ResourceController.GetInstance().GainCoins(value, StatCode.TAB_COINS_CHANGE_REDEEM);
        }
        else
        {
            // Non-coin rewards set the owned count using the value, then persist it.
            OwnedItems.GetInstance().SetOwnedCount(value, 1);
            OwnedItems.GetInstance().OutputToPrefs();
            Prefs.Instance.Save();
        }

        Dismiss();
        DialogReward.Show(type, value.ToString());
    }
}
