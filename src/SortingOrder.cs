/*
 * Puts this object's renderers on the sorting layer of the enclosing dialog's canvas, or of the
 * nearest parent canvas when there is no dialog, at that canvas's order plus orderInDialog,
 * through a SortingGroup that is added if missing.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SortingOrder : MonoBehaviour {

    [SerializeField]
    private int orderInDialog;

    private Canvas dialogCanvas;
    private SortingGroup selfSortingGroup;

    // Use this for initialization
    void Start () {
        DialogController dialog = GetComponentInParent<DialogController>();
        if(dialog != null) {
            dialogCanvas = dialog.GetComponent<Canvas>();
        }
        selfSortingGroup = GetComponent<SortingGroup>();
        if(selfSortingGroup == null) {
            selfSortingGroup = gameObject.AddComponent<SortingGroup>();
        }
        if(dialogCanvas == null) {
            Canvas canvas = GetComponentInParent<Canvas>();
            selfSortingGroup.sortingLayerName = canvas.sortingLayerName;
            selfSortingGroup.sortingOrder = canvas.sortingOrder + orderInDialog;
        } else {
            selfSortingGroup.sortingLayerName = dialogCanvas.sortingLayerName;
        }
    }
	
	// Update is called once per frame
	void Update () {
        // Only the dialog case is recomputed every frame, so later changes to the dialog canvas
        // order are followed; the fallback order is set once in Start.
        if(dialogCanvas != null) {
            selfSortingGroup.sortingOrder = dialogCanvas.sortingOrder + orderInDialog;
        }
    }
}
