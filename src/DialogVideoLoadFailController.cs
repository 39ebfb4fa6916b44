/*
 * Continue runs the onClickContinue callback, if one is set, then dismisses the dialog.
 */
using System;
using UnityEngine;

public class DialogVideoLoadFailController : DialogController
{
    public System.Action onClickContinue { get; set; }

    public void OnClickContinue()
    {
        if (this.onClickContinue != null)
        {
            this.onClickContinue();
        }
        base.Dismiss();
    }
}
