/*
 * Shows a "got coins" message whose label text is the template for the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogGotCoinsController : DialogController
{
    #region UI
    [SerializeField]
    private Text textContent;
    #endregion

    /// <summary>
    /// The label's current text is treated as a format template with {0}. After the first
    /// assignment the placeholder is gone, so later assignments leave the text unchanged.
    /// </summary>
    public int coinsCount
    {
        set
        {
            textContent.text = string.Format(textContent.text, value);
        }
    }
}
