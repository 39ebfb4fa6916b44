/*
 * Shows the game settings as toggles backed by Prefs. Start copies the saved values onto the
 * toggles, and each toggle handler writes its value back, saves it and, for some toggles, sends
 * stats. A handler runs on every value change, including changes that Start and the Vegas handler
 * make in code, so a per-toggle flag can limit it to updating the toggle's image. Draw mode and
 * Vegas changes go through static methods. During a running game with different rules, these open
 * a two-button dialog offering a new game.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogSettingsController : DialogController
{
    [SerializeField]
    private Toggle toggleDrawMode;
    [SerializeField]
    private Toggle toggleVegas;
    [SerializeField]
    private Toggle toggleVegasCumulative;
    [SerializeField]
    private Toggle toggleAutoHint;
    [SerializeField]
    private Toggle toggleSoundEffect;
    [SerializeField]
    private Toggle toggleLeftHand;
    [SerializeField]
    private GameObject gdprItem;
    /// <summary>
    /// While a flag is true, its toggle's handler skips saving, stats and prompts. The flag is
    /// raised around every isOn change made in code, because assigning isOn fires the handler just
    /// as a user click does.
    /// </summary>
    private bool mDontTriggerToggleDrawMode = false;
    private bool mDontTriggerToggleVegas = false;
    private bool mDontTriggerToggleVegasCumulative = false;
    private bool mDontTriggerToggleAutoHint = false;
    private bool mDontTriggerToggleSoundEffect = false;
    private bool mDontTriggerToggleLeftHand = false;
    public Game game;
    public ScrollRect scrollRect;

    protected override void Start()
    {
        // All flags go up before the isOn assignments below. Otherwise loading the saved values
        // would save them again, send stats and could prompt for a new game.
        this.mDontTriggerToggleDrawMode = true;
        this.mDontTriggerToggleVegasCumulative = true;
        this.mDontTriggerToggleVegas = true;
        this.mDontTriggerToggleAutoHint = true;
        this.mDontTriggerToggleSoundEffect = true;
        this.mDontTriggerToggleLeftHand = true;
        // Draw mode is stored as 3 or 1, and the toggle is on only for 3.
        this.toggleDrawMode.isOn = Prefs.Instance.GetInt("draw_mode") == 3;
        this.toggleVegas.isOn = Prefs.Instance.GetBool("vegas");
        // Cumulative shows as on only when Vegas is also on, and it can be changed only while
        // Vegas is on. The stored cumulative value is left as it is either way.
        this.toggleVegasCumulative.isOn = (Prefs.Instance.GetBool("vegas_cumulative") && Prefs.Instance.GetBool("vegas"));
        this.toggleVegasCumulative.interactable = Prefs.Instance.GetBool("vegas");
        this.toggleAutoHint.isOn = Prefs.Instance.GetBool("auto_hint");
        this.toggleSoundEffect.isOn = Prefs.Instance.GetBool("sound_effect");
        this.toggleLeftHand.isOn = Prefs.Instance.GetBool("left_hand_mode");
        this.mDontTriggerToggleVegas = false;
        this.mDontTriggerToggleDrawMode = false;
        this.mDontTriggerToggleVegasCumulative = false;
        this.mDontTriggerToggleAutoHint = false;
        this.mDontTriggerToggleSoundEffect = false;
        this.mDontTriggerToggleLeftHand = false;
        // A value of 1 scrolls the list to its top.
        this.scrollRect.verticalNormalizedPosition = 1f;
        // The GDPR item appears only when the under_gdpr pref is set. The draw mode, Vegas and
        // cumulative toggles are hidden after their values are set.
        this.gdprItem.SetActive(Prefs.Instance.GetBool("under_gdpr"));
        this.toggleDrawMode.gameObject.SetActive(false);
        this.toggleVegas.gameObject.SetActive(false);
        this.toggleVegasCumulative.gameObject.SetActive(false);
        base.Start();
    }

    public void OnClickToggleDrawMode(bool isOn)
    {
        // The target image shows only while the toggle is off. This runs even while the handler is
        // suppressed, so the look follows values set in code.
        this.toggleDrawMode.targetGraphic.GetComponent<Image>().enabled = !isOn;
        if (!this.mDontTriggerToggleDrawMode)
        {
            ChangeDrawMode(this.game, isOn);
        }
    }

    /// <summary>
    /// Saves the draw mode and, during a running game that draws otherwise, asks whether to start
    /// a new game with it. The mode view chooses the draw mode through here too.
    /// </summary>
    public static void ChangeDrawMode(Game game, bool isOn)
    {
        Prefs.Instance.SetInt("draw_mode", isOn ? 3 : 1);
        Prefs.Instance.Save();
        // Only a game in a running state is compared; otherwise the new mode is just saved.
        if (game.currentState == Game.State.RunningPlaying || game.currentState == Game.State.RunningPreparing)
        {
            // Example: turning the toggle on writes 3. If the running game's maxDrawCount is 1,
            // the values differ and the message with ON and 3 cards is offered.
            if (game.gameView.maxDrawCount != Prefs.Instance.GetInt("draw_mode"))
            {
                string text;
                if (Prefs.Instance.GetInt("draw_mode") == 3)
                {
                    text = string.Format("BY TURNING {0} 3 CARDS MODE, YOU CAN START A NEW GAME IN {1} CARDS MODE OR RESUME THE CURRENT MODE AND START NEXT GAME IN {2} CARDS MODE.", "ON", 3, 3);
                }
                else
                {
                    text = string.Format("BY TURNING {0} 3 CARDS MODE, YOU CAN START A NEW GAME IN {1} CARDS MODE OR RESUME THE CURRENT MODE AND START NEXT GAME IN {2} CARDS MODE.", "OFF", 1, 1);
                }
                AskResumeOrNewGame(game, text);
            }
        }
    }

    public void OnClickToggleVegas(bool isOn)
    {
        this.toggleVegas.targetGraphic.GetComponent<Image>().enabled = !isOn;
        if (!this.mDontTriggerToggleVegas)
        {
            // After Vegas is saved, the cumulative toggle is re-derived under suppression, so its
            // handler does not overwrite vegas_cumulative. For example, with vegas_cumulative
            // true, turning Vegas off shows cumulative as off and locked, and turning Vegas on
            // again shows it as on.
            ChangeVegas(this.game, isOn);
            this.mDontTriggerToggleVegasCumulative = true;
            this.toggleVegasCumulative.isOn = (Prefs.Instance.GetBool("vegas_cumulative") && Prefs.Instance.GetBool("vegas"));
            this.toggleVegasCumulative.interactable = isOn;
            this.mDontTriggerToggleVegasCumulative = false;
        }
    }

    /// <summary>
    /// Saves Vegas scoring and, during a running game scored otherwise, asks whether to start a
    /// new game with it. The mode view chooses Vegas through here too.
    /// </summary>
    public static void ChangeVegas(Game game, bool isOn)
    {
        Prefs.Instance.SetBool("vegas", isOn);
        Prefs.Instance.Save();
        bool vegasOn = Prefs.Instance.GetBool("vegas");
        // Both Vegas scoring methods count as Vegas here, so switching only the cumulative option
        // never prompts.
        bool playingVegas = game.scoringMethod == ScoringMethod.VEGAS || game.scoringMethod == ScoringMethod.VEGAS_CUMULATIVE;
        if (game.currentState == Game.State.RunningPlaying || game.currentState == Game.State.RunningPreparing)
        {
            // The prompt appears only when the saved choice differs from how the current game is
            // scored.
            if (vegasOn != playingVegas)
            {
                string text;
                if (Prefs.Instance.GetBool("vegas"))
                {
                    text = string.Format("BY TURNING {0} VEGAS MODE, YOU CAN START A NEW GAME IN {1} OR RESUME THE CURRENT MODE AND START NEXT GAME IN {1}.", "ON", "VEGAS MODE");
                }
                else
                {
                    text = string.Format("BY TURNING {0} VEGAS MODE, YOU CAN START A NEW GAME IN {1} OR RESUME THE CURRENT MODE AND START NEXT GAME IN {1}.", "OFF", "STANDARD MODE");
                }
                AskResumeOrNewGame(game, text);
            }
        }
    }

    private static void AskResumeOrNewGame(Game game, string text)
    {
        // The left RESUME button has no callback, so it only closes this dialog and keeps the
        // current game. The right NEW GAME button starts a new game.
        DialogTwoButtonsController.Show(text, "RESUME", DialogTwoButtonsController.ButtonColor.GREEN, "NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN, null, delegate(DialogController a)
        {
            Game.StartGameReturn startGameReturn = game.StartNewGame(true);
            // Stats are sent only when StartNewGame returns a result; all dialogs are closed
            // either way.
            if (startGameReturn != null)
            {
                AppUtils.Upload101("solitaire_game_open", string.Empty, "4", StatCode.GetTab(game.mode, startGameReturn.scoringMethod, startGameReturn.drawCount), true);
                AppUtils.Upload103("solitaire_game_open", string.Empty, "4", StatCode.GetTab(game.mode, startGameReturn.scoringMethod, startGameReturn.drawCount));
            }
            DialogManager.Instance.CloseAll();
        });
    }

    public void OnClickToggleVegasCumulative(bool isOn)
    {
        this.toggleVegasCumulative.targetGraphic.GetComponent<Image>().enabled = !isOn;
        if (!this.mDontTriggerToggleVegasCumulative)
        {
            ChangeVegasCumulative(isOn);
        }
    }

    /// <summary>
    /// This only saves. Unlike draw mode and Vegas, changing cumulative never prompts about the
    /// running game.
    /// </summary>
    public static void ChangeVegasCumulative(bool isOn)
    {
        Prefs.Instance.SetBool("vegas_cumulative", isOn);
        Prefs.Instance.Save();
    }

    public void OnClickToggleAutoHint(bool isOn)
    {
        this.toggleAutoHint.targetGraphic.GetComponent<Image>().enabled = !isOn;
        if (!this.mDontTriggerToggleAutoHint)
        {
            // The stat gets 1 for on and 2 for off, and it is sent before the pref is saved.
            AppUtils.Upload101WithEntrance("solitaire_autohint", isOn ? "1" : "2", string.Empty);
            Prefs.Instance.SetBool("auto_hint", isOn);
            Prefs.Instance.Save();
        }
    }

    public void OnClickToggleSoundEffect(bool isOn)
    {
        this.toggleSoundEffect.targetGraphic.GetComponent<Image>().enabled = !isOn;
        if (!this.mDontTriggerToggleSoundEffect)
        {
            AppUtils.Upload101WithEntrance("solitaire_soundeffect", isOn ? "1" : "2", string.Empty);
            Prefs.Instance.SetBool("sound_effect", isOn);
            Prefs.Instance.Save();
        }
    }

    public void OnClickButtonCheckUpdate()
    {
        AppUtils.SendHostMessage(4400, 0, 1);
    }

    public void OnClickToggleLeftHand(bool isOn)
    {
        this.toggleLeftHand.targetGraphic.GetComponent<Image>().enabled = !isOn;
        if (!this.mDontTriggerToggleLeftHand)
        {
            Prefs.Instance.SetBool("left_hand_mode", isOn);
            Prefs.Instance.Save();
            // The stat tab differs for on and off and is sent after the pref is saved.
            AppUtils.Upload101WithTab("solitaire_lefthanded", string.Empty, isOn ? StatCode.TAB_MODE_LEFT_HAND_ON : StatCode.TAB_MODE_LEFT_HAND_OFF);
        }
    }

    public void OnClickUseData()
    {
        GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogCancelGDPR");
        DialogManager.Instance.ShowDialog(dialogPrefab);
    }

    public void OnClickAboutUs()
    {
        GameObject dialogPrefab = DialogManager.Instance.LoadDialog("DialogAboutUs");
        // This dialog is dismissed before About Us opens. The GDPR dialog in OnClickUseData
        // instead opens with this one still shown.
        this.Dismiss();
        DialogManager.Instance.ShowDialog(dialogPrefab);
    }
}
