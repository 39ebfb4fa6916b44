/*
 * Base behaviour for dialogs. Awake gives each dialog its own sorting canvas on the "Dialogs"
 * layer, Start plays the enter animation, and Dismiss plays the exit animation. Each stage is
 * reported to onDialogEvent subscribers through OnDialogEventImpl. The base exit raises its start
 * and finish events at once and does not destroy the object itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogController : MonoBehaviour
{
    /// <summary>
    /// Shared by every dialog. When the dialog whose canvas sits at this order is destroyed, the
    /// value steps back by 100. Nothing in this class raises it or sets canvas.sortingOrder.
    /// </summary>
    public static int topSortingOrder = 0;

    /// <summary>
    /// Raised for each show and dismiss stage and on destroy. With no subscribers,
    /// OnDialogEventImpl skips the call.
    /// </summary>
    public delegate void OnDialogEvent (DialogController sender, EventType etype);
    public event OnDialogEvent onDialogEvent;

    public enum EventType
    {
        AnimateShowStart,
        AnimateShowFinish,
        AnimateDismissStart,
        AnimateDismissFinish,
        OnDestroy,
    }

    public enum EnterAnim
    {
        None,
        FadeInScaleUp
    }

    /// <summary>
    /// Blank cancelling starts off and back cancelling starts on. Subclasses may override the
    /// properties instead, as DialogAwardItemController does for backCancelable.
    /// </summary>
    protected bool _blankCancelable;
    protected bool _backCancelable = true;

    [SerializeField]
    protected bool _isFullScreen;

    [SerializeField]
    protected bool _isTopPriority;
		
    Canvas canvas;

    [SerializeField]
    protected EnterAnim enterAnim;

    public virtual bool blankCancelable {
        get {
            return _blankCancelable;
        }
        set {
            _blankCancelable = value;
        }
    }

    public virtual bool backCancelable {
        get {
            return _backCancelable;
        }
        set {
            _backCancelable = value;
        }
    }

    public virtual bool isFullScreen {
        get {
            return _isFullScreen;
        }
    }

    public virtual bool isTopPriority {
        get {
            return _isTopPriority;
        }
    }

    protected virtual void Awake ()
    {
        // overrideSorting lets this dialog's own sortingOrder decide its stacking. The raycaster
        // lets the separate canvas receive clicks for its buttons.
        canvas = gameObject.AddComponent<Canvas> ();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "Dialogs";
        gameObject.AddComponent<GraphicRaycaster> ();
    }

    protected virtual void Start ()
    {
        AnimateShow ();
    }

    public virtual void Dismiss ()
    {
        AnimateDismiss ();
    }

    protected virtual void OnDestroy ()
    {
        OnDialogEventImpl (EventType.OnDestroy);
        // Only the topmost dialog lowers the shared order, so closing one underneath leaves it
        // unchanged. Example: with the top at 300, closing the dialog at 300 sets it to 200.
        if (topSortingOrder == canvas.sortingOrder) {
            topSortingOrder -= 100;
        }
    }

    protected virtual void AnimateShow ()
    {
        OnDialogEventImpl (EventType.AnimateShowStart);
        // With None, the finish event follows the start event immediately. FadeInScaleUp raises it
        // when its action sequence ends.
        if (enterAnim == EnterAnim.FadeInScaleUp) {
            FadeInScaleUp ();
        } else if (enterAnim == EnterAnim.None) {
            OnDialogEventImpl (EventType.AnimateShowFinish);
        }
    }

    protected virtual void AnimateDismiss ()
    {
        // There is no motion here: listeners see dismissal start and finish in the same call.
        OnDialogEventImpl (EventType.AnimateDismissStart);
        OnDialogEventImpl (EventType.AnimateDismissFinish);
    }

    public virtual void OnClickClose ()
    {
        Dismiss ();
    }

    protected virtual void OnDialogEventImpl (EventType etype)
    {
        if (onDialogEvent != null) {
            onDialogEvent (this, etype);
        }
    }

    #region Animation Implements

    void FadeInScaleUp ()
    {
        RawImage raw = GetComponent<RawImage> ();
        Image real = GetComponent<Image> ();

        IAlphaPropertyAccessor alphaProp;
        // Uses the RawImage when present, otherwise the Image. The root needs one of them, and a
        // child named "Frame" must exist for the scale step.
        if (raw) {
            alphaProp = new UIRawImageAlphaAccessor (raw);
        } else {
            alphaProp = new UIImageAlphaAccessor (real);
        }
        Transform frame = transform.Find ("Frame");

        // Starts fully transparent with the frame at zero scale. The alpha step targets 0.5 over
        // 0.4 s, and the frame step waits 0.4 s, then scales to 1 over 0.4 s. AnimateShowFinish
        // fires from the last step of the outer sequence.
        alphaProp.alpha = 0.0f;
        frame.localScale = new Vector3 (0.0f, 0.0f, 0.0f);
        new ActionRunSequence (this,
                               new ActionRunSpawn (this,
													new ActionRunSequence (this,
									                                       new ActionRunWait (this, 0.4f),
                                                                           new ActionRunScaleTo (this, frame, new Vector3 (1.0f, 1.0f, 1.0f), 0.4f)),
                                                                            new ActionRunAlphaChangeTo (this, alphaProp, 0.5f, 0.4f)),
                               new ActionRunCallFunc (this, () => {
                                    OnDialogEventImpl (EventType.AnimateShowFinish);
                                })).Run();
    }

    #endregion
}
