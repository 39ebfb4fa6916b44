/*
 * Same layering as for renderers, but applied to a Canvas on this object, added if missing, so UI
 * elements draw at the dialog's or nearest parent canvas's order plus orderInDialog.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SortingOrderUI : MonoBehaviour {

    [SerializeField]
    private int orderInDialog;

    private Canvas dialogCanvas;
    private Canvas selfCanvas;

    // Use this for initialization
    void Start () {
        DialogController dialog = GetComponentInParent<DialogController>();
        if(dialog != null) {
            dialogCanvas = dialog.GetComponent<Canvas>();
        }
        selfCanvas = GetComponent<Canvas>();
        if(selfCanvas == null) {
            selfCanvas = gameObject.AddComponent<Canvas>();
        }
        // A nested canvas uses its parent's sorting unless overrideSorting is set, so the layer
        // and order assigned below would have no effect without it.
        selfCanvas.overrideSorting = true;
        if (dialogCanvas == null) {
            Canvas canvas = GetComponentInParent<Canvas>();
            selfCanvas.sortingLayerName = canvas.sortingLayerName;
            selfCanvas.sortingOrder = canvas.sortingOrder + orderInDialog;
        } else {
            selfCanvas.sortingLayerName = dialogCanvas.sortingLayerName;
        }
    }
	
	// Update is called once per frame
	void Update () {
        if(dialogCanvas != null) {
            selfCanvas.sortingOrder = dialogCanvas.sortingOrder + orderInDialog;
        }
    }
}
