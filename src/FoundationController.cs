using UnityEngine;

/// <summary>
/// 基础区控制器，负责管理基础区域的布局方向
/// </summary>
public class FoundationController : MonoBehaviour
{
	/// <summary>
	/// 右手模式基础区的X坐标
	/// </summary>
	private const float RIGHT_HAND_X = -5.3f;

	/// <summary>
	/// 左手模式基础区的X坐标
	/// </summary>
	private const float LEFT_HAND_X = -0.8f;

	/// <summary>
	/// 初始化Unity组件，从配置读取手牌模式
	/// </summary>
	void Awake()
	{
		// Read only once here. A later change needs an explicit UpdateHandMode call.
		bool left = Prefs.Instance.GetBool("left_hand_mode");
		UpdateHandMode(left);
	}

	/// <summary>
	/// 更新手牌模式（左手/右手）
	/// </summary>
	/// <param name="isLeftHand">是否为左手模式</param>
	public void UpdateHandMode(bool isLeftHand)
	{
		// Unlike DeckController, this sets world position, so the constants are world x values.
		Vector3 pos = this.transform.position;
		pos.x = (isLeftHand) ? LEFT_HAND_X : RIGHT_HAND_X;
		this.transform.position = pos;
	}
}
