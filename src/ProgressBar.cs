/*
 * Each frame, and in edit mode too, places a head graphic at the filled end of an Image's fill
 * plus a fixed offset.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
       [SerializeField]
       private Graphic _head;

       public Graphic head { get { return _head; } }

       [SerializeField]
       private Image progressBar;

       [SerializeField]
       private Vector2 offset;

       void Update ()
       {
              UpdateHeadPosition();
       }

       private void UpdateHeadPosition()
       {
              if (_head != null && progressBar != null)
              {
                     Vector2 fillOffset = GetFillOffset();
                     _head.transform.localPosition = new Vector3(fillOffset.x + offset.x, fillOffset.y + offset.y, 0);
              }
       }

       private Vector2 GetFillOffset()
       {
              // x is the fill edge measured from the bar's horizontal center: width 400 and
              // fillAmount 0.25 give 100 − 200 = −100. y stays 0, so only offset.y sets the head's
              // height.
              return new Vector2
              {
                     x = progressBar.rectTransform.rect.width * progressBar.fillAmount - progressBar.rectTransform.rect.width * 0.5f
              };
       }

       /// <summary>
       /// Lets callers place the head right after changing fillAmount instead of waiting for the
       /// next Update.
       /// </summary>
       public void ForceUpdateHeadPosition()
       {
              UpdateHeadPosition();
       }
}
