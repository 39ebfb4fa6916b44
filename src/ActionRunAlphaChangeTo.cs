using UnityEngine;
using System.Collections;

/// <summary>
/// Changes an alpha, read and written through an accessor, to a value, linearly.
/// </summary>
public class ActionRunAlphaChangeTo : ActionRun
{
    private IAlphaPropertyAccessor mAccessor;

    private float mAlpha;

    private float mDuration;

    public ActionRunAlphaChangeTo(MonoBehaviour behaviour, IAlphaPropertyAccessor accessor, float alpha, float duration) : base(behaviour)
    {
        mAccessor = accessor;
        mAlpha = alpha;
        mDuration = duration;
    }

    protected override IEnumerator OnRun()
    {
        float from = mAccessor.alpha;
        return Interval(mDuration, t => mAccessor.alpha = Mathf.Lerp(from, mAlpha, t));
    }
}
