using UnityEngine;

/// <summary>
/// 牌桌区控制器，负责管理牌桌区域的布局方向
/// </summary>
public class TableauController : MonoBehaviour
{
    /// <summary>
    /// 更新手牌模式（左手/右手）。
    /// The seven tableau columns span the whole table, so unlike the deck and the foundations
    /// they keep their place in both modes.
    /// </summary>
    /// <param name="isLeftHand">是否为左手模式</param>
    public void UpdateHandMode(bool isLeftHand)
    {
    }
}
