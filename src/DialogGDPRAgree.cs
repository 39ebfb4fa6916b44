/// <summary>
/// Dialog that the back action cannot close, since backCancelable is overridden to false.
/// </summary>
public class DialogGDPRAgree : DialogController
{
	public override bool backCancelable
	{
		get {
			return false;
		}
	}

	public void OnClickPositive()
	{

	}
}
