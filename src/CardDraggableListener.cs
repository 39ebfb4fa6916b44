using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the pointer events of a card (or the stock base) into the calls of its
/// CardDragListenerDelegate. Pointer down asks OnCardDragWillBegin and, when it agrees, calls
/// OnCardDragBegan; each drag step then moves this object with the pointer and reports the offset
/// to OnCardDragMoved; pointer up calls OnCardDragEnded. Pointer up always reaches
/// OnCardDragEnded, even when the drag was refused, since a tap on the stock draws cards; hasMoved
/// tells whether this object was moved, so a refused drag ends like a tap.
/// </summary>
public class CardDraggableListener : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public CardDragListenerDelegate listenerDelegate { get; set; }

    private bool mDragEnabled;
    private bool mHasMoved;
    private Vector3 mLastPointerWorldPosition;

    public void OnPointerDown(PointerEventData eventData)
    {
        mHasMoved = false;
        mLastPointerWorldPosition = PointerWorldPosition(eventData);
        mDragEnabled = listenerDelegate.OnCardDragWillBegin(gameObject, eventData);
        if (mDragEnabled)
        {
            listenerDelegate.OnCardDragBegan(gameObject, eventData, mDragEnabled);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!mDragEnabled)
        {
            return;
        }
        Vector3 pointerWorldPosition = PointerWorldPosition(eventData);
        Vector3 offset = pointerWorldPosition - mLastPointerWorldPosition;
        offset.z = 0f;
        mLastPointerWorldPosition = pointerWorldPosition;
        transform.position += offset;
        mHasMoved = true;
        listenerDelegate.OnCardDragMoved(gameObject, eventData, offset);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        listenerDelegate.OnCardDragEnded(gameObject, eventData, mHasMoved);
        mDragEnabled = false;
        mHasMoved = false;
    }

    private Vector3 PointerWorldPosition(PointerEventData eventData)
    {
        return Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
    }
}
