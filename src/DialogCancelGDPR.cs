/// <summary>
/// Confirmation dialog: positive starts the disagree flow outside the guide and closes, negative
/// only closes.
/// </summary>
public class DialogCancelGDPR : DialogController
{
	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRDisgree (false);
		Dismiss ();
	}

	public void OnClickNagetive()
	{
		Dismiss ();
	}
}
