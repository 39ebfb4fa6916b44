/*
 * Confirming opens the store, stores 2 in rating_guide_show_count, sends a stat and dismisses the
 * dialog.
 */
using UnityEngine;

public class DialogStoreGuideController : DialogController
{
    public void OnClickSure()
    {
        AppUtils.GotoPlayStore();
        Prefs.Instance.SetInt("rating_guide_show_count", 2);
        Prefs.Instance.Save();
        AppUtils.Upload101WithTab("solitaire_star_gp", string.Empty, 0);
        base.Dismiss();
    }
}
