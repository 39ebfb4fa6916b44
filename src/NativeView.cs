/*
 * Keeps an Android native ad view aligned with this UI element. On Android, Start builds a Java
 * bridge for the game-menu ad, and LateUpdate sends the element's screen rectangle to it whenever
 * the RectTransform has changed. Enabling and disabling the component show and hide the native
 * view and force the rectangle to be resent. OnDestroy tells the bridge to tear down. On other
 * platforms no bridge is created and only the rectangle bookkeeping runs.
 */
using UnityEngine;
using CommonUtils;

public class NativeView : MonoBehaviour
{
       private RectTransform rectTrans;

       private AndroidJavaObject bridgeToNative;

       private Vector3[] cornersBuffer = new Vector3[4];

       // Use this for initialization
       void Start()
       {
              // Off Android, bridgeToNative stays null; OnEnable, OnDisable and OnDestroy check
              // for that, and LateUpdate's call sits behind the same platform test.
              if (Application.platform == RuntimePlatform.Android)
              {
                     AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                     AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                     // The ad id for the GameMenu entry is passed both to the activity's
                     // getAdObject and to the bridge constructor.
                     int vmid = AdManager.GetInstance().GetAdVmid(AdManager.AdEntry.GameMenu);
                     AndroidJavaObject adObject = currentActivity.Call<AndroidJavaObject>("getAdObject", vmid);
                     bridgeToNative = new AndroidJavaObject("com.unity_native_view.GameMenuAdNativeViewBridge", currentActivity, vmid, adObject);
              }
              rectTrans = GetComponent<RectTransform>();
              print("NativeView:Start");
       }

       void LateUpdate()
       {
              print("NativeView:LateUpdate");
              if (rectTrans.hasChanged)
              {
                     // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in
                     // that order, so indices 0 and 2 give the left/bottom and right/top edges.
                     rectTrans.GetWorldCorners(cornersBuffer);
                     Camera cam = Camera.main;
                     for (int i = 0; i < cornersBuffer.Length; ++i)
                     {
                            cornersBuffer[i] = cam.WorldToScreenPoint(cornersBuffer[i]);
                     }
                     if (Application.platform == RuntimePlatform.Android)
                     {
                            // Screen points count y up from the bottom, so each y is subtracted
                            // from the camera's pixel height to measure from the top. With
                            // pixelHeight 1920, a top edge at 1500 becomes 420 and a bottom edge
                            // at 1200 becomes 720.
                            bridgeToNative.Call("updateRect",
                                   Mathf.RoundToInt(cornersBuffer[0].x),
                                   Mathf.RoundToInt(cornersBuffer[2].x),
                                   cam.pixelHeight - Mathf.RoundToInt(cornersBuffer[2].y),
                                   cam.pixelHeight - Mathf.RoundToInt(cornersBuffer[0].y));
                     }
                     // After clearing, the next send happens only once Unity marks the transform
                     // changed again or OnEnable/OnDisable set the flag.
                     rectTrans.hasChanged = false;
              }
       }

       void OnEnable()
       {
              print("NativeView:OnEnable");
              if (bridgeToNative != null)
              {
                     bridgeToNative.Call("setVisibleByUnity");
                     // Forces the next LateUpdate to resend the rectangle.
                     rectTrans.hasChanged = true;
              }
       }

       void OnDisable()
       {
              print("NativeView:OnDisable");
              if (bridgeToNative != null)
              {
                     bridgeToNative.Call("setGoneByUnity");
                     rectTrans.hasChanged = true;
              }
       }
       void OnDestroy()
       {
              // As in OnEnable and OnDisable, the bridge may not exist yet.
              if (Application.platform == RuntimePlatform.Android && bridgeToNative != null)
              {
                     bridgeToNative.Call("destroyByUnity");
              }
       }
}
