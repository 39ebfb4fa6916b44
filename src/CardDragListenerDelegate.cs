using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Receives the touches of the objects that carry a CardDraggableListener: the cards and the
/// stock base.
/// </summary>
public interface CardDragListenerDelegate
{
    /// <summary>
    /// Asked when the pointer goes down on obj; returning false refuses the drag.
    /// </summary>
    bool OnCardDragWillBegin(GameObject obj, PointerEventData data);

    /// <summary>
    /// Called right after OnCardDragWillBegin agreed.
    /// </summary>
    void OnCardDragBegan(GameObject obj, PointerEventData data, bool isDragEnable);

    /// <summary>
    /// card has already been moved by offset (world units); the delegate moves what goes with it.
    /// </summary>
    void OnCardDragMoved(GameObject card, PointerEventData data, Vector3 offset);

    /// <summary>
    /// The pointer went up; hasMoved is false for a tap.
    /// </summary>
    void OnCardDragEnded(GameObject sender, PointerEventData data, bool hasMoved);
}
