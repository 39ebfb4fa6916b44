/// <summary>
/// Retry dialog: positive repeats the disagree request with the isGuide flag that GDPRController
/// copied in, negative just closes.
/// </summary>
public class DialogNetError : DialogController
{
	public bool isGuide = false;

	public void OnClickNagetive()
	{
		Dismiss ();
	}

	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRDisgree (isGuide);
		Dismiss ();
	}
}
