// Stands in for Unity's UnityEngine.EventSystems.PointerEventData: one pointer's state while it is
// pressed, dragged and released. Positions are in screen pixels.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickCount = 0;
            dragging = false;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public bool eligibleForClick { get; set; }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        public int clickCount { get; set; }

        public bool dragging { get; set; }

        public InputButton button { get; set; }

        public bool IsPointerMoving()
        {
            return delta.sqrMagnitude > 0.0f;
        }
    }
}
