/*
 * Shows the time left until a configured end date in a Text, refreshed every 0.2 seconds for as
 * long as the coroutine runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextCountDownControl : MonoBehaviour
{
	[SerializeField]
	Text text;

	[SerializeField]
	string endDateString;

	DateTime endDate;

	void Start()
	{
		endDate = DateTime.Parse(StringUtils.RetrieveString(endDateString));

		StartCoroutine(CountDown());
	}

	IEnumerator CountDown()
	{
		while (true) {
			text.text = string.Format("Remaining: {0}", GetCurrentResult());
			yield return new WaitForSeconds(0.2f);
		}
	}

	string GetCurrentResult()
	{
		DateTime t = DateTime.Now;
		if (t.CompareTo(endDate) < 0) {
			TimeSpan timeSpan = endDate.Subtract(t);
			// Shows whole days and the hours part, so 2 days 5 h 40 min gives '2 days 5 hours'; at
			// or after the end both are 0.
			return string.Format("{0} days {1} hours", timeSpan.Days, timeSpan.Hours);
		}
		return string.Format("0 days 0 hours");
	}
}
