using UnityEngine;
using System.Collections;

/// <summary>
/// Changes a Transform's localScale to a value, linearly.
/// </summary>
public class ActionRunScaleTo : ActionRun
{
    private Transform mTransform;

    private Vector3 mScale;

    private float mDuration;

    public ActionRunScaleTo(MonoBehaviour behaviour, Transform transform, Vector3 scale, float duration) : base(behaviour)
    {
        mTransform = transform;
        mScale = scale;
        mDuration = duration;
    }

    protected override IEnumerator OnRun()
    {
        Vector3 from = mTransform.localScale;
        return Interval(mDuration, t => mTransform.localScale = Vector3.Lerp(from, mScale, t));
    }
}
