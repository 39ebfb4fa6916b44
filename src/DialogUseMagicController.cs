/*
 * Offers to use a magic stick, or to watch a rewarded video for one, in one of five cases chosen
 * by type. Start shows the stick count and, for the type, a message and either the OK or the video
 * button; it also pauses auto hint. OnDestroy restarts the auto hint countdown and drops the video
 * listener. OnClickButtonOK either uses a stick at once or shows a video. When the video finishes,
 * the stick is granted and, except in the wing box case, used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogUseMagicController : DialogController
{
    public const int INFINITE_STICK_COUNT = 16777215;
    public DialogUseMagicController.Type type;
    public int stickCount;
    [SerializeField]
    private Text _textCount;
    [SerializeField]
    private Text _textMessage;
    [SerializeField]
    private Button btnOk;
    [SerializeField]
    private Button btnPlayRewardVideo;
    public Game game;

    public System.Action onVideoFinished { get; set; }

    protected override void Start()
    {
        // Counts at or above INFINITE_STICK_COUNT show as ∞.
        if (this.stickCount >= INFINITE_STICK_COUNT)
        {
            this._textCount.text = "∞";
        }
        else
        {
            this._textCount.text = this.stickCount.ToString();
        }
        switch (this.type)
        {
            case DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick:
                this._textMessage.text = "NO USEFUL MOVE DETECTED. WATCH A SHORT VIDEO TO GET A FREE MAGIC STICK.";
                this.btnPlayRewardVideo.gameObject.SetActive(true);
                this.btnOk.gameObject.SetActive(false);
                break;
            case DialogUseMagicController.Type.HintUseMagicStick:
                this._textMessage.text = "NO USEFUL MOVE DETECTED. DO YOU WANT TO USE THE MAGIC STICK?";
                this.btnPlayRewardVideo.gameObject.SetActive(false);
                this.btnOk.gameObject.SetActive(true);
                break;
            case DialogUseMagicController.Type.UserClickUsable:
                this._textMessage.text = "USE MAGIC STICK TO DISCLOSE A POTENTIAL SOLUTION. USE IT NOW?";
                this.btnPlayRewardVideo.gameObject.SetActive(false);
                this.btnOk.gameObject.SetActive(true);
                break;
            // Both video-only types share one message and show only the video button.
            case DialogUseMagicController.Type.UserClickVideoUsable:
            case DialogUseMagicController.Type.WingBoxWatchVideoAndGetMagicStick:
                this._textMessage.text = "WATCH A SHORT VIDEO TO GET A FREE MAGIC STICK.";
                this.btnPlayRewardVideo.gameObject.SetActive(true);
                this.btnOk.gameObject.SetActive(false);
                break;
        }
        // Auto hint stays paused while the dialog is open.
        this.game.gameView.CancelAutoHint();
        base.Start();
    }

    protected override void OnDestroy()
    {
        this.game.gameView.CountDownAutoHint();
        AdManager.GetInstance().RemoveRewardedVideoListener();
        base.OnDestroy();
    }

    public void OnClickButtonOK()
    {
        // The three video types register the callback, then show a video. The wing box passes its
        // own entrance and the other two pass the magic stick entrance, each parsed from its
        // StatCode string.
        if (this.type == DialogUseMagicController.Type.UserClickVideoUsable || this.type == DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick || this.type == DialogUseMagicController.Type.WingBoxWatchVideoAndGetMagicStick)
        {
            AdManager.GetInstance().AddRewardedVideoListener(new System.Action<AdManager.RewardedVideoState, int, int, string>(this.OnRewardedVideoCallback));
            AdManager.GetInstance().ShowRewardedVideo((this.type != DialogUseMagicController.Type.WingBoxWatchVideoAndGetMagicStick) ? int.Parse(StatCode.ENTRANCE_REWARDED_VIDEO_FROM_MAGIC_STICK) : int.Parse(StatCode.ENTRANCE_REWARDED_VIDEO_FROM_WING_BOX));
        }
        else
        {
            // Other types spend a stick directly and close.
            this.game.UseMagicStick();
            base.Dismiss();
        }
    }

    private void OnRewardedVideoCallback(AdManager.RewardedVideoState state, int arg1, int arg2, string extra)
    {
        // Only Finished does anything; any other state leaves the dialog open.
        if (state == AdManager.RewardedVideoState.Finished)
        {
            if (this.type == DialogUseMagicController.Type.WingBoxWatchVideoAndGetMagicStick)
            {
                if (this.onVideoFinished != null)
                {
                    // onVideoFinished runs before the stick is granted with true.
                    this.onVideoFinished();
                }
                this.game.GainMagicStick(true);
            }
            else
            {
                // The stick is granted with false, then used at once.
                this.game.GainMagicStick(false);
                this.game.UseMagicStick();
            }
            base.Dismiss();
        }
    }

    public void OnClickButtonCancel()
    {
        // The auto hint countdown restarts here on cancel, as well as in OnDestroy.
        this.game.gameView.CountDownAutoHint();
        base.Dismiss();
    }

    public enum Type
    {
        HintWatchVideoAndUseMagicStick,
        HintUseMagicStick,
        UserClickUsable,
        UserClickVideoUsable,
        WingBoxWatchVideoAndGetMagicStick
    }
}
