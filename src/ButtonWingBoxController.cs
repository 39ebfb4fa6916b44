/*
 * Deactivates its game object when OnMoveAcrossScreenEnd is called, then uploads the
 * "solitaire_flybox_show" event through AppUtils.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ButtonWingBoxController : MonoBehaviour
{

    public void OnMoveAcrossScreenEnd()
    {
        gameObject.SetActive(false);
        AppUtils.Upload101WithEntrance("solitaire_flybox_show", string.Empty, string.Empty);
    }
}
