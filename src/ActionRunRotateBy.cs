using UnityEngine;
using System.Collections;

/// <summary>
/// Adds an angle to a Transform's local euler angles, linearly over the duration.
/// </summary>
public class ActionRunRotateBy : ActionRun
{
    private Transform mTransform;

    private Vector3 mAngle;

    private float mDuration;

    public ActionRunRotateBy(MonoBehaviour behaviour, Transform transform, Vector3 angle, float duration) : base(behaviour)
    {
        mTransform = transform;
        mAngle = angle;
        mDuration = duration;
    }

    protected override IEnumerator OnRun()
    {
        Vector3 from = mTransform.localEulerAngles;
        return Interval(mDuration, t => mTransform.localEulerAngles = from + mAngle * t);
    }
}
