using UnityEngine;

/// <summary>
/// 牌库控制器，负责管理玩家手牌区域的外观和状态
/// </summary>
public class DeckController : MonoBehaviour
{
	/// <summary>
	/// 右手模式的X坐标
	/// </summary>
	private const float RIGHT_HAND_X = 5.4f;

	/// <summary>
	/// 左手模式的X坐标
	/// </summary>
	private const float LEFT_HAND_X = -0.95f;

	/// <summary>
	/// 右手模式时第一张卡牌的X坐标
	/// </summary>
	private const float RIGHT_HAND_CARD_0_X = -0.84f;

	/// <summary>
	/// 左手模式时第一张卡牌的X坐标
	/// </summary>
	private const float LEFT_HAND_CARD_0_X = -3.6f;

	/// <summary>
	/// 右手模式时第二张卡牌的X坐标
	/// </summary>
	private const float RIGHT_HAND_CARD_1_X = -3.52f;

	/// <summary>
	/// 左手模式时第二张卡牌的X坐标
	/// </summary>
	private const float LEFT_HAND_CARD_1_X = -2f;

	/// <summary>
	/// 右手模式的坐标数组
	/// </summary>
	private float[] RIGHT_HAND_ARRAY = new float[]
	{
		RIGHT_HAND_X,
		RIGHT_HAND_CARD_0_X,
		RIGHT_HAND_CARD_1_X,
	};

	/// <summary>
	/// 左手模式的坐标数组
	/// </summary>
	private float[] LEFT_HAND_ARRAY = new float[]
	{
		LEFT_HAND_X,
		LEFT_HAND_CARD_0_X,
		LEFT_HAND_CARD_1_X,
	};

	/// <summary>
	/// 回收状态的精灵
	/// </summary>
	private Sprite mSpriteRecycle;

	/// <summary>
	/// 禁用状态的精灵
	/// </summary>
	private Sprite mSpriteBanned;

	/// <summary>
	/// 牌库基础精灵
	/// </summary>
	[SerializeField]
	private SpriteRenderer rendererDeckBase0;

	/// <summary>
	/// 第一个卡牌基础对象
	/// </summary>
	public GameObject cardbase0;

	/// <summary>
	/// 第二个卡牌基础对象
	/// </summary>
	public GameObject cardbase1;

	/// <summary>
	/// 牌库的状态类型
	/// </summary>
	public enum State
	{
		/// <summary>
		/// 回收状态
		/// </summary>
		Recycle,

		/// <summary>
		/// 禁用状态
		/// </summary>
		Banned
	}

	/// <summary>
	/// 当前状态
	/// </summary>
	private State mState;

	/// <summary>
	/// 获取或设置回收状态的精灵
	/// </summary>
	public Sprite spriteRecycle
	{
		get { return this.mSpriteRecycle; }
		set
		{
			this.mSpriteRecycle = value;
			// Each setter re-applies the sprite, so the renderer follows the latest value
			// immediately.
			this.Invalidate();
		}
	}

	/// <summary>
	/// 获取或设置禁用状态的精灵
	/// </summary>
	public Sprite spriteBanned
	{
		get { return this.mSpriteBanned; }
		set
		{
			this.mSpriteBanned = value;
			this.Invalidate();
		}
	}

	/// <summary>
	/// 获取或设置当前状态
	/// </summary>
	public State state
	{
		get { return mState; }
		set
		{
			mState = value;
			this.Invalidate();
		}
	}

	/// <summary>
	/// 初始化Unity组件，从配置读取手牌模式
	/// </summary>
	void Awake()
	{
		// The preference is read only once. A later change needs an explicit UpdateHandMode call.
		bool left = Prefs.Instance.GetBool("left_hand_mode");
		UpdateHandMode(left);
	}

	/// <summary>
	/// 更新手牌模式（左手/右手）
	/// </summary>
	/// <param name="isLeftHand">是否为左手模式</param>
	public void UpdateHandMode(bool isLeftHand)
	{
		// Array order is deck x, then cardbase0 x, then cardbase1 x. Only local x changes; y and z
		// are kept.
		float[] arr = (isLeftHand) ? LEFT_HAND_ARRAY : RIGHT_HAND_ARRAY;
		Vector3 pos = this.transform.localPosition;
		pos.x = arr[0];
		this.transform.localPosition = pos;

		pos = cardbase0.transform.localPosition;
		pos.x = arr[1];
		cardbase0.transform.localPosition = pos;

		pos = cardbase1.transform.localPosition;
		pos.x = arr[2];
		cardbase1.transform.localPosition = pos;
	}

	/// <summary>
	/// 根据当前状态更新显示
	/// </summary>
	private void Invalidate()
	{
		// Only the sprite for the current state is applied. mState starts as Recycle, the first
		// enum value, until it is set.
		switch (this.state)
		{
			case State.Banned:
				// A null sprite clears the renderer.
				this.rendererDeckBase0.sprite = this.spriteBanned;
				break;
			case State.Recycle:
				this.rendererDeckBase0.sprite = this.spriteRecycle;
				break;
			default:
				break;
		}
	}
}
