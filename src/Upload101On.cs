/*
 * Sends statistics through AppUtils.Upload101 on start and on button clicks. events and statistics
 * are parallel arrays, so an event's position in events selects the Stats at the same position.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Upload101On : MonoBehaviour
{
	[SerializeField]
	Event[] events;

	[SerializeField]
	Stats[] statistics;

	[Serializable]
	public struct Stats
	{
		public string operationCode;
		public string statisticsObject;
		public string entrance;
		public string tab;
	}

	public enum Event
	{
		OnStart = 0,
		OnClicked
	}

	// Use this for initialization
	void Start()
	{
		// IndexOf finds only the first occurrence and returns -1 when absent. For example, events
		// [OnClicked, OnStart] with statistics [A, B] sends B at start and A on each click.
		int onStartedEventIdx = Array.IndexOf<Event>(events, Event.OnStart);
		if (onStartedEventIdx >= 0 && onStartedEventIdx < events.Length) {
			AppUtils.Upload101(statistics[onStartedEventIdx].operationCode, statistics[onStartedEventIdx].statisticsObject, statistics[onStartedEventIdx].entrance, statistics[onStartedEventIdx].tab, true);
		}

		int onclickEventIdx = Array.IndexOf<Event>(events, Event.OnClicked);
		if (onclickEventIdx >= 0 && onclickEventIdx < events.Length) {
			Button button = GetComponent<Button>();
			// Without a Button on this object, the click entry is never sent.
			if (button != null) {
				button.onClick.AddListener(() =>
				{
					AppUtils.Upload101(statistics[onclickEventIdx].operationCode, statistics[onclickEventIdx].statisticsObject, statistics[onclickEventIdx].entrance, statistics[onclickEventIdx].tab, true);
				});
			}
		}
	}
}
