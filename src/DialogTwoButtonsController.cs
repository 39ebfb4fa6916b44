/*
 * Shows a message with two buttons, each green or yellow, and runs an optional callback before
 * dismissing. Show instantiates the dialog and fills in the message, labels and callbacks before
 * Start runs. Start then places the message and resizes the frame to fit it. Each side holds a
 * green and a yellow button, and the colour not chosen is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogTwoButtonsController : DialogController
{
    private string message;
    private string strLeftButton;
    private string strRightButton;
    [SerializeField]
    private Text _textMessage;
    [SerializeField]
    private Image _frame;
    [SerializeField]
    private Button _buttonLeftY;
    [SerializeField]
    private Button _buttonLeftG;
    [SerializeField]
    private Button _buttonRightY;
    [SerializeField]
    private Button _buttonRightG;

    public System.Action<DialogController> onButtonLeftClick { get; set; }

    public System.Action<DialogController> onButtonRightClick { get; set; }

    protected override void Start()
    {
        // The height is measured before the text changes, so the difference can resize the frame.
        float heightBefore = this._textMessage.rectTransform.rect.size.y;
        this._textMessage.text = this.message;
        // Fitting to the preferred height and forcing a rebuild make the rect report the new
        // height at once instead of after the next layout pass.
        this._textMessage.gameObject.AddComponent<ContentSizeFitter>();
        this._textMessage.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        LayoutRebuilder.ForceRebuildLayoutImmediate(this._textMessage.rectTransform);
        float heightAfter = this._textMessage.rectTransform.rect.size.y;
        // Half the change goes up and half goes down, which keeps the frame centered. For example,
        // a height going from 100 to 160 raises the top by 30 and lowers the bottom by 30. A
        // shorter message shrinks the frame the same way.
        this._frame.rectTransform.offsetMax = new Vector2(this._frame.rectTransform.offsetMax.x, this._frame.rectTransform.offsetMax.y + (heightAfter - heightBefore) * 0.5f);
        this._frame.rectTransform.offsetMin = new Vector2(this._frame.rectTransform.offsetMin.x, this._frame.rectTransform.offsetMin.y - (heightAfter - heightBefore) * 0.5f);
        base.Start();
    }

    public void SetButtonLeft(string str, DialogTwoButtonsController.ButtonColor color)
    {
        Button button = null;
        // GREEN uses the green button and hides the yellow one; YELLOW does the reverse. The label
        // goes on the button's child named Text.
        if (color != DialogTwoButtonsController.ButtonColor.GREEN)
        {
            if (color == DialogTwoButtonsController.ButtonColor.YELLOW)
            {
                button = this._buttonLeftY;
                this._buttonLeftG.gameObject.SetActive(false);
            }
        }
        else
        {
            button = this._buttonLeftG;
            this._buttonLeftY.gameObject.SetActive(false);
        }
        button.transform.Find("Text").GetComponent<Text>().text = str;
    }

    public void SetButtonRight(string str, DialogTwoButtonsController.ButtonColor color)
    {
        Button button = null;
        if (color != DialogTwoButtonsController.ButtonColor.GREEN)
        {
            if (color == DialogTwoButtonsController.ButtonColor.YELLOW)
            {
                button = this._buttonRightY;
                this._buttonRightG.gameObject.SetActive(false);
            }
        }
        else
        {
            button = this._buttonRightG;
            this._buttonRightY.gameObject.SetActive(false);
        }
        button.transform.Find("Text").GetComponent<Text>().text = str;
    }

    public void OnClickButtonLeft()
    {
        // The callback receives this dialog and runs before Dismiss. With no callback, a click
        // only dismisses.
        if (this.onButtonLeftClick != null)
        {
            this.onButtonLeftClick(this);
        }
        base.Dismiss();
    }

    public void OnClickButtonRight()
    {
        if (this.onButtonRightClick != null)
        {
            this.onButtonRightClick(this);
        }
        base.Dismiss();
    }

    public static DialogController Show(string msg, string strLeft, DialogTwoButtonsController.ButtonColor colorL, string strRight, DialogTwoButtonsController.ButtonColor colorR, System.Action<DialogController> callbackLeft, System.Action<DialogController> callbackRight = null)
    {
        GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogTwoButtons");
        DialogTwoButtonsController dialogTwoButtonsController = DialogManager.Instance.ShowDialog(dialogPrefab) as DialogTwoButtonsController;
        // These fields are set after ShowDialog returns but still take effect, because Start,
        // which reads message, runs later, before the first frame update.
        dialogTwoButtonsController.message = msg;
        dialogTwoButtonsController.SetButtonLeft(strLeft, colorL);
        dialogTwoButtonsController.SetButtonRight(strRight, colorR);
        dialogTwoButtonsController.onButtonLeftClick = callbackLeft;
        // callbackRight defaults to null, which gives a right button that only dismisses.
        dialogTwoButtonsController.onButtonRightClick = callbackRight;
        return dialogTwoButtonsController;
    }

    public enum ButtonColor
    {
        GREEN,
        YELLOW
    }
}
