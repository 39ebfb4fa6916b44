/// <summary>
/// Back cannot close it; positive agrees and closes, negative starts the guide disagree flow while
/// this dialog stays open.
/// </summary>
public class DialogDisagree : DialogController
{
	public override bool backCancelable
	{
		get {
			return false;
		}
	}

	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRAgree ();
		Dismiss ();
	}

	public void OnClickNagetive()
	{
		GDPRController.Instance.PerformGDPRDisgree (true);
	}
}
