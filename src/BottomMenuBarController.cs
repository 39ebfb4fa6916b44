/*
 * Slides a bottom menu bar in and out by changing the vertical offsets of its RectTransform, and
 * lifts it by the banner ad height while a banner is shown. Show and Hide either move it at once
 * or run an ActionRunSequence kept in mAnimateAction. While that field is set, animated calls and
 * toggles are ignored. StartCountDown hides the bar three seconds later if it is still visible.
 * Awake records the resting offsets and canvas values that every position calculation is built on.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 底部菜单栏控制器，负责管理游戏底部的菜单栏UI和动画
/// </summary>
public class BottomMenuBarController : MonoBehaviour
{
    /// <summary>
    /// 游戏菜单按钮
    /// </summary>
    public Button buttonGame;

    /// <summary>
    /// 主题按钮
    /// </summary>
    public Button buttonTheme;

    /// <summary>
    /// 提示按钮
    /// </summary>
    public Button buttonHint;

    /// <summary>
    /// 撤销按钮
    /// </summary>
    public Button buttonUndo;

    /// <summary>
    /// 每日挑战提示图片
    /// </summary>
    public RawImage imgDailyChallengePrompt;

    /// <summary>
    /// 当前执行的动作
    /// </summary>
    private ActionRun mAnimateAction = null;

    /// <summary>
    /// 底部菜单栏是否可见
    /// </summary>
    private bool mIsVisible = true;

    /// <summary>
    /// 底部菜单栏显示/隐藏的倒计时
    /// </summary>
    private ActionRun mCountDown = null;

    /// <summary>
    /// 参考每单位的像素数
    /// </summary>
    private float mReferencePixelsPerUnit;

    /// <summary>
    /// 底部菜单栏的高度
    /// </summary>
    private float mHeight;

    /// <summary>
    /// Banner的高度
    /// </summary>
    private float mBannerHeight;

    /// <summary>
    /// 底部菜单栏Y轴偏移的最小值
    /// </summary>
    private float mOffsetMin;

    /// <summary>
    /// 底部菜单栏Y轴偏移的最大值
    /// </summary>
    private float mOffsetMax;

    /// <summary>
    /// 画布缩放因子
    /// </summary>
    private float mScaleFactor;

    /// <summary>
    /// 底部菜单栏是否已被隐藏
    /// </summary>
    private bool _isHide = false;

    /// <summary>
    /// 底部菜单栏是否处于动画中
    /// </summary>
    private bool _inAnimate = false;

    /// <summary>
    /// 获取底部菜单栏是否可见
    /// </summary>
    public bool isVisible { get { return mIsVisible; } }

    /// <summary>
    /// 底部菜单栏是否处于动画中
    /// </summary>
    public bool isRunningAnimate { get { return mAnimateAction != null; } }

    /// <summary>
    /// Awake在实例被初始化时调用
    /// </summary>
    private void Awake()
    {
        // Canvas values are read once. A later change in scaleFactor is not reflected in the
        // banner height conversion.
        Canvas canvas = GetComponentInParent<Canvas>();
        mReferencePixelsPerUnit = canvas.referencePixelsPerUnit;
        mScaleFactor = canvas.scaleFactor;

        RectTransform rect = GetComponent<Image>().rectTransform;
        // Converts a fixed pixel height into units. With a referencePixelsPerUnit of 100 this
        // gives 2.25, the amount Hide moves the bar down.
        mHeight = 225 / mReferencePixelsPerUnit;
        // These are the resting offsets before any movement. The shown position adds mBannerHeight
        // to them, and the hidden one subtracts mHeight.
        mOffsetMin = GetComponent<RectTransform>().offsetMin.y;
        mOffsetMax = GetComponent<RectTransform>().offsetMax.y;
        // Registered here and removed in OnDestroy, so the listener lives exactly as long as this
        // component.
        BannerManager.GetInstance().AddBannerListener(OnBannerStateChanged);
    }

    /// <summary>
    /// Start在第一帧更新之前被调用
    /// </summary>
    private void Start()
    {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartFirstFrame);
    }

    /// <summary>
    /// OnDestroy在对象被销毁时调用，移除Banner监听
    /// </summary>
    private void OnDestroy()
    {
        BannerManager.GetInstance().RemoveBannerListener(this.OnBannerStateChanged);
    }

    /// <summary>
    /// Banner状态变化的回调
    /// </summary>
    /// <param name="state">Banner状态</param>
    /// <param name="bannerHeight">Banner状态参数</param>
    private void OnBannerStateChanged(AdManager.AdState state, int bannerHeight)
    {
        if (state == AdManager.AdState.Shown)
        {
            // Converts the banner height from screen pixels into canvas units. For example, 150
            // pixels at a scale factor of 1.5 gives 100.
            mBannerHeight = bannerHeight / mScaleFactor;
            UpdatePosition();
        }
        else if (state == AdManager.AdState.Finished)
        {
            // Only Shown and Finished change the offset. Any other banner state leaves the bar
            // where it is.
            mBannerHeight = 0;
            UpdatePosition();
        }
    }

    /// <summary>
    /// 重新显示底部菜单栏
    /// </summary>
    public void ReShow()
    {
        UpdatePosition();
        StartCountDown();
    }

    /// <summary>
    /// 更新底部菜单栏的位置
    /// </summary>
    private void UpdatePosition()
    {
        // Stops a running slide first, otherwise its later frames would overwrite the position set
        // below.
        if (mAnimateAction != null)
        {
            mAnimateAction.Stop();
            mAnimateAction = null;
        }

        RectTransform rect = GetComponent<RectTransform>();
        // Always puts the bar in the shown position above the banner, even if it was hidden, and
        // marks it visible.
        rect.offsetMin = new Vector2(rect.offsetMin.x, mOffsetMin + mBannerHeight);
        rect.offsetMax = new Vector2(rect.offsetMax.x, mOffsetMax + mBannerHeight);
        mIsVisible = true;
    }

    /// <summary>
    /// 显示底部菜单栏
    /// </summary>
    /// <param name="withAnimate">是否带动画效果</param>
    public void Show(bool withAnimate)
    {
        // An animated call is dropped while another animation runs. An instant call proceeds but
        // does not stop the running one.
        if (withAnimate && mAnimateAction != null)
        {
            return;
        }

        if (!withAnimate)
        {
            RectTransform rect = GetComponent<RectTransform>();
            rect.offsetMin = new Vector2(rect.offsetMin.x, mOffsetMin + mBannerHeight);
            rect.offsetMax = new Vector2(rect.offsetMax.x, mOffsetMax + mBannerHeight);
            mIsVisible = true;
        }
        else
        {
            // The final step of the sequence clears mAnimateAction and sets mIsVisible only after
            // the move ends, so isVisible stays false during the slide in.
            ActionRunMoveTo an = new ActionRunMoveTo(this, GetComponent<RectTransform>(), new Vector2(0, mOffsetMin + mBannerHeight), 0.25f, EaseType.EASE_SINE_OUT);
            ActionRunCallFunc ac = new ActionRunCallFunc(this, delegate
            {
                mAnimateAction = null;
                mIsVisible = true;
            });
            mAnimateAction = new ActionRunSequence(this, an, ac);
            mAnimateAction.Run();
        }
    }

    /// <summary>
    /// 隐藏底部菜单栏
    /// </summary>
    /// <param name="withAnimate">是否带动画效果</param>
    public void Hide(bool withAnimate)
    {
        if (withAnimate && mAnimateAction != null)
        {
            return;
        }

        if (!withAnimate)
        {
            RectTransform rect = GetComponent<RectTransform>();
            rect.offsetMin = new Vector2(rect.offsetMin.x, mOffsetMin - mHeight);
            rect.offsetMax = new Vector2(rect.offsetMax.x, mOffsetMax - mHeight);
            mIsVisible = false;
        }
        else
        {
            // The target lies mHeight below the resting offset and ignores mBannerHeight.
            ActionRunMoveTo an = new ActionRunMoveTo(this, GetComponent<RectTransform>(), new Vector2(0, mOffsetMin - mHeight), 0.25f, EaseType.EASE_SINE_OUT);
            ActionRunCallFunc ufunc = new ActionRunCallFunc(this, delegate
            {
                mAnimateAction = null;
            });
            ActionRunCallFunc ac = new ActionRunCallFunc(this, delegate
            {
                mIsVisible = false;
            });
            // mIsVisible stays true for the whole slide out and turns false only in the last step,
            // after mAnimateAction has been cleared.
            mAnimateAction = new ActionRunSequence(this, an, ufunc, ac);
            mAnimateAction.Run();
        }
    }

    /// <summary>
    /// 停止底部菜单栏显示/隐藏的倒计时
    /// </summary>
    public void StopCountDown()
    {
        if (mCountDown != null)
        {
            // Only stops the wait; mCountDown keeps pointing to the stopped action.
            mCountDown.Stop();
        }
    }

    /// <summary>
    /// 开始底部菜单栏显示/隐藏的倒计时
    /// </summary>
    public void StartCountDown()
    {
        // Stops any earlier wait first, so repeated calls restart the three-second period rather
        // than stacking.
        StopCountDown();
        mCountDown = new ActionRunWait(this, 3.0f);
        mCountDown.doneCallback = delegate
        {
            // Visibility is checked when the wait ends, so a bar already hidden by then is left
            // alone.
            if (isVisible)
            {
                Hide(true);
            }
        };
        mCountDown.Run();
    }

    /// <summary>
    /// 切换底部菜单栏的显示/隐藏状态
    /// </summary>
    public void ChangeHide()
    {
        // Taps during a slide are ignored, so a toggle never reverses a running animation.
        if (mAnimateAction != null)
        {
            return;
        }

        if (isVisible)
        {
            Hide(true);
        }
        else
        {
            Show(true);
        }
    }

}
