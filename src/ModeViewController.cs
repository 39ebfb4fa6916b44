using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mode page opened from the mode button: it shows the view of the mode being played. The
/// normal game's view chooses the draw mode, Vegas and Vegas cumulative, as the settings would;
/// the daily challenge's only tells that it is always played with draw 1 and Standard scoring.
/// </summary>
public class ModeViewController : DialogController
{
    [HideInInspector]
    public Game game;

    [SerializeField]
    private GameObject normalView;

    [SerializeField]
    private GameObject dailyChallengeView;

    [SerializeField]
    private Toggle toggleDrawMode;

    [SerializeField]
    private Toggle toggleVegas;

    [SerializeField]
    private Toggle toggleVegasCumulative;

    // Raised while the toggles are set from Prefs, so setting isOn writes nothing back and opens
    // no prompt.
    private bool mLoading = false;

    public void RenderView(bool isDailyChallenge)
    {
        normalView.SetActive(!isDailyChallenge);
        dailyChallengeView.SetActive(isDailyChallenge);
        LoadToggles();
    }

    /// <summary>
    /// Cumulative shows on, and can be chosen, only while Vegas is on.
    /// </summary>
    private void LoadToggles()
    {
        mLoading = true;
        toggleDrawMode.isOn = Prefs.Instance.GetInt("draw_mode") == 3;
        toggleVegas.isOn = Prefs.Instance.GetBool("vegas");
        toggleVegasCumulative.isOn = Prefs.Instance.GetBool("vegas_cumulative") && Prefs.Instance.GetBool("vegas");
        toggleVegasCumulative.interactable = Prefs.Instance.GetBool("vegas");
        mLoading = false;
    }

    public void OnClickToggleDrawMode(bool isOn)
    {
        if (!mLoading)
        {
            DialogSettingsController.ChangeDrawMode(game, isOn);
        }
    }

    public void OnClickToggleVegas(bool isOn)
    {
        if (!mLoading)
        {
            DialogSettingsController.ChangeVegas(game, isOn);
            LoadToggles();
        }
    }

    public void OnClickToggleVegasCumulative(bool isOn)
    {
        if (!mLoading)
        {
            DialogSettingsController.ChangeVegasCumulative(isOn);
        }
    }
}
