/*
 * Top-priority consent dialog that back cannot close. Agreeing hands off to GDPRController,
 * declining replaces it with DialogDisagree, and a third button asks the host to open a privacy
 * page.
 */
using UnityEngine;

public class DialogGDPRAgreement : DialogController
{
	public override bool backCancelable
	{
		get {
			return false;
		}
	}

	public override bool isTopPriority
	{
		get {
			return true;
		}
	}

	protected override void Start()
	{
		base.Start ();
		// Sent once each time the dialog starts, after the base setup.
		AppUtils.SendHostMessage (4408, 0, 0);
	}

	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRAgree ();
		Dismiss ();
	}

	public void OnClickNagetive()
	{
		// The disagree dialog is shown before this one is dismissed, so the two never both
		// disappear.
		GameObject disagreePrefab = DialogManager.Instance.LoadDialog ("DialogDisagree");
		DialogManager.Instance.ShowDialog (disagreePrefab);
		Dismiss ();
	}

	public void OnClickMore()
	{
		AppUtils.SendHostMessage (4105, 0, 0, "http://privacy.example/solitaire_privacy.html");
	}
}
