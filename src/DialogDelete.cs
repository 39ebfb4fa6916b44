/*
 * Dialog whose negative button ends the whole application rather than closing itself.
 */
using UnityEngine;

public class DialogDelete : DialogController
{
	public void OnClickNagetive()
	{
		Application.Quit ();
	}
}
