/*
 * Shows one card from a CardModel. The frontShown setter writes the face to the model, turns the
 * "Renderer" child, and UpdateRenderer picks the front or back sprite. CreateFlipAction turns the
 * sprite in two halves and swaps the face in between. Shake plays an Animator state and passes its
 * end on to a callback. Init must run after Awake and before frontShown or the sprite setters are
 * used, because they read the model.
 */
using UnityEngine;
using System;

/// <summary>
/// 卡牌控制器，负责管理单张卡牌的显示和交互
/// </summary>
public class CardController : MonoBehaviour
{
    /// <summary>
    /// 卡牌正面精灵
    /// </summary>
    private Sprite mFrontSprite;

    /// <summary>
    /// 卡牌背面精灵
    /// </summary>
    private Sprite mBackSprite;

    /// <summary>
    /// 渲染对象
    /// </summary>
    private GameObject mRenderObject = null;

    /// <summary>
    /// 精灵渲染器
    /// </summary>
    private SpriteRenderer mSpriteRenderer;

    /// <summary>
    /// 获取精灵渲染器
    /// </summary>
    public SpriteRenderer spriteRenderer { get { return mSpriteRenderer; } }

    /// <summary>
    /// 动画控制器
    /// </summary>
    private Animator mAnimator = null;

    /// <summary>
    /// Shake动画的Hash值
    /// </summary>
    int hashShake = Animator.StringToHash("Shake");

    /// <summary>
    /// 摇动结束回调
    /// </summary>
    private Action mOnShakeEnd = null;

    /// <summary>
    /// 获取或设置卡牌正面精灵
    /// </summary>
    public Sprite frontSprite
    {
        get { return mFrontSprite; }
        set
        {
            mFrontSprite = value;
            // The check goes through data, so the setter needs Init to have run.
            if (frontShown)
                UpdateRenderer();
        }
    }

    /// <summary>
    /// 获取或设置卡牌背面精灵
    /// </summary>
    public Sprite backSprite
    {
        get { return mBackSprite; }
        set
        {
            mBackSprite = value;
            if (!frontShown)
                UpdateRenderer();
        }
    }

    /// <summary>
    /// 获取卡牌数据模型
    /// </summary>
    public CardModel data { get; private set; }

    /// <summary>
    /// 初始化Unity组件
    /// </summary>
    void Awake()
    {
        // Awake expects a child named "Renderer"; without it Find returns null and the lookup
        // fails.
        mRenderObject = transform.Find("Renderer").gameObject;
        mSpriteRenderer = mRenderObject.GetComponent<SpriteRenderer>();
        mAnimator = GetComponent<Animator>();
    }

    /// <summary>
    /// 初始化卡牌
    /// </summary>
    /// <param name="data">卡牌数据模型</param>
    public void Init(CardModel data)
    {
        this.data = data;

        GetComponent<CardFace>().ApplyConfig();
        GetComponent<CardBack>().ApplyConfig();

        // Runs the frontShown setter, which rotates the renderer and writes the same value back to
        // the model.
        frontShown = data.frontIsShown;

        this.name = data.GetName();

        UpdateRenderer();
    }

    /// <summary>
    /// 获取或设置卡牌正面是否显示
    /// </summary>
    public bool frontShown
    {
        get { return data.frontIsShown; }
        set
        {
            // The back face is turned 180 degrees about Y. UpdateRenderer also sets flipX for the
            // back, so the two flips work together.
            mRenderObject.transform.localRotation = Quaternion.Euler(value ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0));
            data.frontIsShown = value;
            UpdateRenderer();
        }
    }

    /// <summary>
    /// 创建翻转动画
    /// </summary>
    /// <param name="isReversed">是否反向翻转</param>
    /// <param name="dt">翻转持续时间</param>
    /// <returns>翻转动画动作</returns>
    public ActionRun CreateFlipAction(bool isReversed = false, float dt = 0.25f)
    {
        // A reversed flip turns through negative angles.
        Vector3 angle = isReversed ? new Vector3(0, -90, 0) : new Vector3(0, 90, 0);
        // action 1
        ActionRunRotateBy rotateBy1 = new ActionRunRotateBy(this, spriteRenderer.transform, angle, dt * 0.5f);

        ActionRunCallFunc callFunc2 = new ActionRunCallFunc(this, delegate
        {
            // Changes the model directly instead of using frontShown, so the base rotation is not
            // reset in the middle of the turn.
            data.frontIsShown = !data.frontIsShown;
            UpdateRenderer();
        });

        ActionRunRotateBy rotateBy3 = new ActionRunRotateBy(this, spriteRenderer.transform, angle, dt * 0.5f);

        // sequence action
        return new ActionRunSequence(this, rotateBy1, callFunc2, rotateBy3);
    }

    /// <summary>
    /// 检查是否正在摇动
    /// </summary>
    public bool isShaking
    {
        // Compares the current state on layer 0 with the hash of "Shake".
        get { return mAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == hashShake; }
    }

    /// <summary>
    /// 开始摇动动画
    /// </summary>
    /// <param name="onShakeEnd">摇动结束回调</param>
    public void Shake(Action onShakeEnd)
    {
        mOnShakeEnd = onShakeEnd;
        // Layer -1 and normalized time 0 restart the animation from its start, even if it is
        // already shaking.
        mAnimator.Play("Shake", -1, 0f);
    }

    /// <summary>
    /// 摇动结束时的回调（由动画调用）
    /// </summary>
    public void OnShakeEnd()
    {
        // The callback is not cleared afterwards, so every later end event calls it again.
        if (mOnShakeEnd != null)
        {
            mOnShakeEnd();
        }
    }

    /// <summary>
    /// 更新卡牌渲染器的显示
    /// </summary>
    private void UpdateRenderer()
    {
        if (!frontShown)
        {
            // A null sprite keeps whatever sprite was already shown, but flipX is still updated.
            if (backSprite != null)
                mSpriteRenderer.sprite = backSprite;
            mSpriteRenderer.flipX = true;
        }
        else
        {
            if (frontSprite != null)
                mSpriteRenderer.sprite = frontSprite;
            mSpriteRenderer.flipX = false;
        }
    }
}
