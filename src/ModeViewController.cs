using UnityEngine;

/// <summary>
/// The mode page opened from the mode button: it shows the view of the mode being played, the
/// normal game's or the daily challenge's.
/// </summary>
public class ModeViewController : DialogController
{
    [HideInInspector]
    public Game game;

    [SerializeField]
    private GameObject normalView;

    [SerializeField]
    private GameObject dailyChallengeView;

    public void RenderView(bool isDailyChallenge)
    {
        normalView.SetActive(!isDailyChallenge);
        dailyChallengeView.SetActive(isDailyChallenge);
    }
}
