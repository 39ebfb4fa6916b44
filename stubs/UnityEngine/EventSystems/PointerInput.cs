// Stands in for the pointer input that Unity's input module delivers to the event handlers of the
// object under a finger: press, optional drag, release and click, in the order Unity sends them.
// Positions are screen pixels (the main camera's projection, or the world x,y without a camera).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        // EventSystem.pixelDragThreshold's default: a drag begins once the pointer has moved this far.
        private const float DragThreshold = 10.0f;

        /// <summary>
        /// Pointer down, up and click on target (the handlers of target or of its nearest parent
        /// that has them); pressing a Selectable selects it in EventSystem.current.
        /// </summary>
        public static void Click(GameObject target)
        {
            PointerEventData data = Press(target, ScreenPoint(target.transform.position));
            Release(target, data);
        }

        /// <summary>
        /// A touch without movement: the same down, up and click as Click.
        /// </summary>
        public static void Tap(GameObject target)
        {
            Click(target);
        }

        /// <summary>
        /// Pointer down on target, then steps moves from target's position to toWorldPosition
        /// (begin drag once past the drag threshold, then a drag event per move), then pointer up,
        /// end drag. All events are delivered at once, between frames.
        /// </summary>
        public static void Drag(GameObject target, Vector3 toWorldPosition, int steps)
        {
            Vector2 from = ScreenPoint(target.transform.position);
            Vector2 to = ScreenPoint(toWorldPosition);
            PointerEventData data = Press(target, from);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 position = Vector2.Lerp(from, to, (float)i / steps);
                data.delta = position - data.position;
                data.position = position;
                if (!data.IsPointerMoving() || data.pointerDrag == null)
                {
                    continue;
                }
                if (!data.dragging && (data.pressPosition - data.position).sqrMagnitude >= DragThreshold * DragThreshold)
                {
                    Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    data.dragging = true;
                }
                if (data.dragging)
                {
                    if (data.pointerPress != data.pointerDrag)
                    {
                        Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                        data.eligibleForClick = false;
                        data.pointerPress = null;
                    }
                    Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                }
            }
            Release(target, data);
        }

        private static PointerEventData Press(GameObject target, Vector2 position)
        {
            EventSystem eventSystem = EventSystem.current;
            PointerEventData data = new PointerEventData(eventSystem);
            data.position = position;
            data.pressPosition = position;
            data.eligibleForClick = true;
            data.pointerEnter = target;

            // Pressing anything other than the selected object drops the selection; a Selectable
            // selects itself on pointer down.
            if (eventSystem != null && GetEventHandler<Selectable>(target) != eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null);
            }

            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            if (pressed == null)
            {
                pressed = GetEventHandler<IPointerClickHandler>(target);
            }
            data.pointerPress = pressed;
            data.clickCount = 1;

            data.pointerDrag = GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
            {
                Execute<IInitializePotentialDragHandler>(data.pointerDrag, h => h.OnInitializePotentialDrag(data));
            }
            return data;
        }

        private static void Release(GameObject target, PointerEventData data)
        {
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress == GetEventHandler<IPointerClickHandler>(target) && data.eligibleForClick)
            {
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            }
            data.eligibleForClick = false;
            data.pointerPress = null;

            if (data.pointerDrag != null && data.dragging)
            {
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
            data.dragging = false;
            data.pointerDrag = null;
        }

        private static Vector2 ScreenPoint(Vector3 world)
        {
            Camera camera = Camera.main;
            if (camera != null)
            {
                Vector3 screen = camera.WorldToScreenPoint(world);
                return new Vector2(screen.x, screen.y);
            }
            return new Vector2(world.x, world.y);
        }

        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> handlers = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                T handler = component as T;
                Behaviour behaviour = component as Behaviour;
                if (handler != null && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    handlers.Add(handler);
                }
            }
            return handlers;
        }

        // Like ExecuteEvents.Execute: every handler on the object; an exception is reported and the
        // other handlers still run.
        private static void Execute<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (T handler in Handlers<T>(go))
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    EngineLoop.ReportException(e);
                }
            }
        }

        private static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject handlerObject = GetEventHandler<T>(go);
            Execute(handlerObject, call);
            return handlerObject;
        }
    }
}
