/*
 * Sets the one-button dialog's body text through a write-only content property.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DialogOneButtonController : DialogController 
{
	[SerializeField] Text textContent;
	[SerializeField] Button button;

	//=====================================================================

	public string content
	{
		set
		{
			textContent.text = value;
		}
	}

}
