/*
 * Shows or hides its GameObject depending on whether any of the configured stored counters is
 * above zero, and rechecks whenever one of the matching notifications arrives.
 */
using UnityEngine;

public class IndicatorController : MonoBehaviour
{
       [SerializeField]
       private Notification.SimpleCheckEvent[] _events;

       private void Awake()
       {
              // Subscribing in Awake and unsubscribing in OnDestroy keeps the handler registered
              // while the object is inactive, so a notification can switch it back on.
              for (int i = 0; i < _events.Length; ++i)
              {
                     Notification.Publisher.Instance.Register(Notification.Events.EventNames[(int)_events[i]], OnReceiveUnseenItemNotification);
              }
       }

       private void Start()
       {
              gameObject.SetActive(CheckPref());
       }

       private void OnDestroy()
       {
              for (int i = 0; i < _events.Length; ++i)
              {
                     Notification.Publisher.Instance.Unregister(Notification.Events.EventNames[(int)_events[i]], OnReceiveUnseenItemNotification);
              }
       }

       private void OnReceiveUnseenItemNotification(string eventKey, object eventData)
       {
              gameObject.SetActive(CheckPref());
       }

       private bool CheckPref()
       {
              int sum = 0;
              for (int i = 0; i < _events.Length; ++i)
              {
                     // Each event value indexes both EventNames and PrefKeysToCheck, so both
                     // arrays must follow the enum's order. An empty _events leaves sum at 0 and
                     // the indicator hidden.
                     sum += Prefs.Instance.GetInt(Notification.Events.PrefKeysToCheck[(int)_events[i]]);
              }
              return sum > 0;
       }
}
