using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 背景控制器，接收背景UI的点击事件
/// </summary>
public class BackgroundController : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// 底部菜单栏控制器引用
    /// </summary>
    public BottomMenuBarController bottomMenuBar;

    /// <summary>
    /// 处理背景点击事件
    /// </summary>
    /// <param name="eventData">指针事件数据</param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Every background tap toggles the bar. Taps during a running animation are dropped inside
        // ChangeHide.
        bottomMenuBar.ChangeHide();
    }
}
