using UnityEngine;
using System.Collections;
using My2DTools;

/// <summary>
/// Moves a Transform's world position to a point, or a RectTransform's rect so that its
/// offsetMin reaches a value (the rect keeps its size). Progress is linear unless an interpolator
/// or ease is given; with a path the Transform follows the path instead of a straight line.
/// </summary>
public class ActionRunMoveTo : ActionRun
{
    /// <summary>
    /// Curve of the progress, called as interpolator(0, 1, t).
    /// </summary>
    public delegate float Interpolator(float start, float end, float value);

    public Interpolator interpolator;

    /// <summary>
    /// When set, the Transform moves along this curve from its point 0 to its point 3.
    /// </summary>
    public BezierSpline path;

    private Transform mTransform;

    private RectTransform mRectTransform;

    private Vector3 mPosition;

    private Vector2 mOffsetMin;

    private float mDuration;

    /// <summary>
    /// The Transform or RectTransform being moved.
    /// </summary>
    public Component targetComponent
    {
        get
        {
            if (mRectTransform != null)
            {
                return mRectTransform;
            }
            return mTransform;
        }
    }

    public ActionRunMoveTo(MonoBehaviour behaviour, Transform transform, Vector3 position, float duration) : base(behaviour)
    {
        mTransform = transform;
        mPosition = position;
        mDuration = duration;
    }

    public ActionRunMoveTo(MonoBehaviour behaviour, RectTransform rectTransform, Vector2 offsetMin, float duration, EaseType easeType) : base(behaviour)
    {
        mRectTransform = rectTransform;
        mOffsetMin = offsetMin;
        mDuration = duration;
        switch (easeType)
        {
            case EaseType.EASE_SINE_OUT:
                interpolator = Mathfx.Sinerp;
                break;
        }
    }

    protected override IEnumerator OnRun()
    {
        if (mRectTransform != null)
        {
            Vector2 fromMin = mRectTransform.offsetMin;
            Vector2 size = mRectTransform.offsetMax - mRectTransform.offsetMin;
            return Interval(mDuration, t =>
            {
                Vector2 offsetMin = Vector2.Lerp(fromMin, mOffsetMin, Progress(t));
                mRectTransform.offsetMin = offsetMin;
                mRectTransform.offsetMax = offsetMin + size;
            });
        }

        Vector3 from = mTransform.position;
        return Interval(mDuration, t =>
        {
            if (path != null)
            {
                mTransform.position = path.GetPoint(Progress(t));
            }
            else
            {
                mTransform.position = Vector3.Lerp(from, mPosition, Progress(t));
            }
        });
    }

    private float Progress(float t)
    {
        if (interpolator != null)
        {
            return interpolator(0f, 1f, t);
        }
        return t;
    }
}
