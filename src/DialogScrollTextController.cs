/*
 * Dialog with scrollable text and two buttons whose clicks call the optional leftCallback and
 * rightCallback actions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DialogScrollTextController : DialogController 
{
	[SerializeField] ScrollRect scrollRect;
	[SerializeField] Text text;
	[SerializeField] Button buttonLeft;
	[SerializeField] Button buttonRight;

	//=====================================================================

	public string content
	{
		set
		{
			text.text = value;

			Vector2 offsetMax = scrollRect.content.offsetMax;
			Vector2 offsetMin = scrollRect.content.offsetMin;

			// The content rect is sized to the text's preferred height, split evenly around the
			// anchors. Example: a height of 600 gives offsets +300 and -300. Position 1 scrolls to
			// the top.
			offsetMax = new Vector2(offsetMax.x, text.preferredHeight * 0.5f);
			offsetMin = new Vector2(offsetMin.x, -text.preferredHeight * 0.5f);

			scrollRect.content.offsetMax = offsetMax;
			scrollRect.content.offsetMin = offsetMin;
			scrollRect.verticalNormalizedPosition = 1;
		}
	}

	public Action leftCallback
	{
		get;
		set;
	}

	public Action rightCallback
	{
		get;
		set;
	}
	
	/// <summary>
	/// A null callback makes the click do nothing.
	/// </summary>
	public void OnClickButtonLeft()
	{
		if(leftCallback != null)
		{
			leftCallback();
		}
	}

	public void OnClickButtonRight()
	{
		if(rightCallback != null)
		{
			rightCallback();
		}
	}
	
}
