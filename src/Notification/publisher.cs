/*
 * A singleton, created on first access, keeps one multicast delegate per event key. Register
 * combines callbacks onto that delegate, Unregister takes one off and drops the key with its last
 * callback, and Publish calls them synchronously. EventNames and PrefKeysToCheck list four strings
 * each in the same backdrop, card face, card back, theme order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Notification {
    public class Publisher {
        public delegate void OnReceive(string eventKey, object eventData);

        private static Publisher _instance;
        private Dictionary<string, OnReceive> notificationListeners = new Dictionary<string, OnReceive>();

        public static Publisher Instance {
            get {
                if(_instance == null) { _instance = new Publisher(); }
                return _instance;
            }
        }

        public void Register(string eventKey, OnReceive callback) {
            OnReceive listener;
            // Registering the same callback twice adds it twice, so it then runs twice per
            // publish.
            if(notificationListeners.TryGetValue(eventKey, out listener)) {
                listener += callback;
                notificationListeners[eventKey] = listener;
            } else {
                notificationListeners.Add(eventKey, callback);
            }
        }

        public void Unregister(string eventKey, OnReceive callback) {
            OnReceive listener;
            if(notificationListeners.TryGetValue(eventKey, out listener)) {
                // The key is removed only when its sole callback is the one passed. For example,
                // with only A stored, Unregister(A) drops the key, while Unregister(B) leaves A in
                // place.
                if(listener.GetInvocationList().Length > 1 || listener != callback) {
                    listener -= callback;
                    notificationListeners[eventKey] = listener;
                } else {
                    notificationListeners.Remove(eventKey);
                }
            }
        }

        public void Publish(string eventKey, object eventData = null) {
            OnReceive listener;
            // Publishing a key with no listeners does nothing. An exception thrown by one callback
            // stops the callbacks after it.
            if(notificationListeners.TryGetValue(eventKey, out listener)) {
                if(listener != null) {
                    listener(eventKey, eventData);
                }
            }
        }
    }

    public class Events {
        public const string UnseenBackdropChange = "unseen_backdrop_change";
        public const string UnseenCardFaceChange = "unseen_cardface_change";
        public const string UnseenCardBackChange = "unseen_cardback_change";
        public const string UnseenThemeChange = "unseen_theme_change";

        public static string[] EventNames = {
            UnseenBackdropChange,
            UnseenCardFaceChange,
            UnseenCardBackChange,
            UnseenThemeChange
        };
        public static string[] PrefKeysToCheck = {
            "unseen_new_backdrop_count",
            "unseen_new_cardface_count",
            "unseen_new_cardback_count",
            "unseen_new_theme_count"
        };
    }
}
