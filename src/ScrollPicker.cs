/*
 * Turns ScrollRect into a horizontal picker. Items are laid out in a row with side padding so the
 * first and last can reach the viewport center. Each frame the item nearest the center is tracked
 * as focused and reported through onItemFocused. After a drag the view glides to the focused item,
 * or one step further in the flick direction. ScrollToItem animates there, FocusIndex jumps
 * without raising the callback, and each item's Toggle joins the shared ToggleGroup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollPicker : ScrollRect
{
       /// <summary>
       /// Base for picker entries; its toggle is put in the picker's group and driven by
       /// SelectIndex and DeselectIndex.
       /// </summary>
       public abstract class ScrollPickItem : MonoBehaviour
       {
              public abstract Toggle toggle { get; }
       }

       enum ContainerType
       {
              Start, 
              Middle,
              End
       };

       List<ScrollPickItem> childrenContainers = new List<ScrollPickItem>();
       float paddingLeft;
       float paddingRight;

       public ToggleGroup toggleGroup;

       private int mFocusedIndex = 0;
       public int focusedIndex
       {
              get
              {
                     return mFocusedIndex;
              }
       }

       public System.Action<int> onItemFocused { get; set; }

       void Awake()
       {
              // Replaces any group set in the inspector with this object's own ToggleGroup, which
              // AddAllChildren then assigns to each item.
              toggleGroup = GetComponent<ToggleGroup>();
       }

       void Update()
       {
              UpdateFocusedItem();

              if (scrollingToItem)
              {
                     // Speed is 80 content units per frame converted to normalized position. With
                     // content 1800 wide, each frame moves about 0.044, clamped so it stops
                     // exactly on the target. The step is per frame, not per second.
                     float singleStopSpeed = scrollingToItemSpeed / content.rect.width;
                     if (horizontalNormalizedPosition < targetPosition)
                     {
                            horizontalNormalizedPosition = Mathf.Min(horizontalNormalizedPosition + singleStopSpeed, targetPosition);
                            if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                            {
                                   scrollingToItem = false;
                            }
                     }
                     else
                     {
                            horizontalNormalizedPosition = Mathf.Max(horizontalNormalizedPosition - singleStopSpeed, targetPosition);
                            if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                            {
                                   scrollingToItem = false;
                            }
                     }
              }
       }

       void UpdateFocusedItem()
       {
              // Ties keep the lower index, since only a strictly smaller distance replaces the
              // best. An empty list leaves -1 and raises no event.
              int itemIndex = -1;
              float minDist = float.PositiveInfinity;
              for (int i = 0; i < childrenContainers.Count; ++i)
              {
                     float dist = DistFromChildToCenterOfViewPort(i);
                     if (dist < minDist)
                     {
                            itemIndex = i;
                            minDist = dist;
                     }
              }
              if (itemIndex != -1 && itemIndex != focusedIndex)
              {
                     mFocusedIndex = itemIndex;
                     OnItemFocused(itemIndex);
              }
       }

       private const float scrollingToItemSpeed = 80;

       public void ScrollToItem(int index)
       {
              targetPosition = CalcNormalizedPosition(index);
              // If the view is already at the target, no animation starts.
              if (!Mathf.Approximately(targetPosition, horizontalNormalizedPosition))
              {
                     scrollingToItem = true;
              }
       }

       public void AddAllChildren(List<ScrollPickItem> children)
       {
              childrenContainers.AddRange(children);

              if (children.Count > 0)
              {
                     foreach (var child in children)
                     {
                            child.toggle.group = toggleGroup;
                     }

                     // The first item's width sets the padding and content width, so items are
                     // expected to share a width. Example: viewport 1000 and item 200 give 400
                     // padding per side, and five items give 200 × 5 + 800 = 1800.
                     float singleContainerWidth = children[0].GetComponent<RectTransform>().rect.width;
                     paddingLeft = paddingRight = viewport.rect.width * 0.5f - singleContainerWidth * 0.5f;
                     float contentWidth = singleContainerWidth * children.Count + paddingLeft + paddingRight;
                     content.offsetMax = new Vector2(contentWidth, content.offsetMax.y);

                     float nextX = paddingLeft;
                     foreach (var child in childrenContainers)
                     {
                            RectTransform rt = child.GetComponent<RectTransform>();
                            // The size is read once, before the anchors and offsets below change it.
                            float width = rt.rect.width, height = rt.rect.height;
                            // Each anchor is set at the item's center as a fraction of content
                            // width, with offsets of half its size. In the example, item i is
                            // centered at 400 + 200i + 100, so the first anchor is 500/1800.
                            rt.anchorMax = rt.anchorMin = new Vector2((nextX + width * 0.5f) / content.rect.width, 0.5f);
                            rt.offsetMin = new Vector2(-width * 0.5f, -height * 0.5f);
                            rt.offsetMax = new Vector2(width * 0.5f, height * 0.5f);
                            nextX += width;
                     }
              }
       }

       public void RemoveAllChildren()
       {
              childrenContainers.Clear();
              for (int i = 0; i < content.transform.childCount; ++i)
              {
                     // Destroy is deferred to the end of the frame, so childCount does not shrink
                     // during this loop.
                     GameObject.Destroy(content.transform.GetChild(i).gameObject);
              }
       }

       public void FocusIndex(int index)
       {
              // Jumps without animating. Because mFocusedIndex is set directly, UpdateFocusedItem
              // raises no onItemFocused for this index.
              targetPosition = horizontalNormalizedPosition = CalcNormalizedPosition(index);
              mFocusedIndex = index;
       }

       public void SelectIndex(int index)
       {
              // The ToggleGroup turns the group's other toggles off when this one goes on.
              childrenContainers[index].toggle.isOn = true;
       }

       public void DeselectIndex(int index)
       {
              childrenContainers[index].toggle.isOn = false;
       }

       public ScrollPickItem GetItem(int index)
       {
              return childrenContainers[index];
       }

       float CalcNormalizedPosition(int index)
       {    // in container's local space
              float containersWidth = viewport.rect.width;
              float contentWidth = content.rect.width;
              float childLocalPositionX = childrenContainers[index].transform.localPosition.x;
              // content.rect.center.x − width × 0.5 is the rect's left edge, so this is the
              // child's distance from the content's left. Subtracting half the viewport and
              // dividing by the scrollable range maps the first item's center to 0 and the last to
              // 1. In the example, (500 − 500) / 800 = 0 and (1300 − 500) / 800 = 1.
              float contentLocalPositionX = childLocalPositionX - (content.rect.center.x - content.rect.width * 0.5f);
              return (contentLocalPositionX - containersWidth * 0.5f) / (contentWidth - containersWidth);
       }

       float DistFromChildToCenterOfViewPort(int index)
       {
              float vpCenterX = viewport.rect.center.x;
              ScrollPickItem child = childrenContainers[index];
              // Compared in viewport space, so the distance follows the current scroll offset.
              Vector3 childPosInVPSpace = viewport.InverseTransformPoint(child.transform.position);
              return Mathf.Abs(vpCenterX - childPosInVPSpace.x);
       }

       private void OnItemFocused(int index)
       {
              if (onItemFocused != null)
              {
                     onItemFocused(index);
              }
       }

       bool scrollingToItem = false;
       bool dragging = false;
       float targetPosition;

       public override void OnBeginDrag(PointerEventData eventData)
       {
              dragging = true;
              // A drag cancels any glide so the animation does not fight the user's input.
              scrollingToItem = false;
              base.OnBeginDrag(eventData);
       }

       public override void OnEndDrag(PointerEventData eventData)
       {
              // The base call runs first, and GetNextIndex reads the velocity it leaves behind.
              base.OnEndDrag(eventData);
              dragging = false;
              ScrollToItem(GetNextIndex());
       }

       int GetNextIndex()
       {
              int nextIndex;
              // Positive x velocity moves content right and brings earlier items in, hence index −
              // 1. A target outside the list keeps the current item.
              if (Mathf.Abs(velocity.x) <= 1)
              {    // any "slow" movement corresponds to picking nearest item
                     nextIndex = mFocusedIndex;
              }
              else if (velocity.x > 0)
              {
                     nextIndex = mFocusedIndex - 1;
              }
              else
              {
                     nextIndex = mFocusedIndex + 1;
              }
              return (nextIndex >= 0 && nextIndex < childrenContainers.Count) ? nextIndex : mFocusedIndex;
       }
}
