using UnityEngine;
using System.Collections;

/// <summary>
/// Turns a card over: the first half of the duration adds the angle to the local euler angles,
/// which leaves the card edge-on, and the second half adds it again, so a 90-degree angle turns
/// the card by 180 degrees in all. Which face shows is left to the card, from the way it faces
/// after the midpoint.
/// </summary>
public class ActionRunFlip : ActionRun
{
    private Transform mTransform;

    private Vector3 mAngle;

    private float mDuration;

    public ActionRunFlip(MonoBehaviour behaviour, Transform transform, Vector3 angle, float duration) : base(behaviour)
    {
        mTransform = transform;
        mAngle = angle;
        mDuration = duration;
    }

    protected override IEnumerator OnRun()
    {
        Vector3 from = mTransform.localEulerAngles;
        IEnumerator firstHalf = Interval(mDuration * 0.5f, t => mTransform.localEulerAngles = from + mAngle * t);
        while (firstHalf.MoveNext())
        {
            yield return firstHalf.Current;
        }

        Vector3 edgeOn = from + mAngle;
        IEnumerator secondHalf = Interval(mDuration * 0.5f, t => mTransform.localEulerAngles = edgeOn + mAngle * t);
        while (secondHalf.MoveNext())
        {
            yield return secondHalf.Current;
        }
    }
}
