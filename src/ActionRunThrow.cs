using UnityEngine;
using System.Collections;

/// <summary>
/// Throws a Transform: starting from where it is, it moves with an initial velocity and a
/// constant acceleration (force), position = start + velocity·s + force·s²/2 after s seconds,
/// for the given time.
/// </summary>
public class ActionRunThrow : ActionRun
{
    private Transform mTransform;

    private Vector3 mVelocity;

    private Vector3 mForce;

    private float mDuration;

    public ActionRunThrow(MonoBehaviour behaviour, Transform transform, Vector3 velocity, Vector3 force, float duration) : base(behaviour)
    {
        mTransform = transform;
        mVelocity = velocity;
        mForce = force;
        mDuration = duration;
    }

    protected override IEnumerator OnRun()
    {
        Vector3 from = mTransform.position;
        return Interval(mDuration, t =>
        {
            float s = t * mDuration;
            mTransform.position = from + mVelocity * s + mForce * (0.5f * s * s);
        });
    }
}
