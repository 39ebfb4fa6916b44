using UnityEngine;
using System.Collections;

/// <summary>
/// Does nothing for a number of seconds; used as a delay inside sequences or, with a done
/// callback, as a timer.
/// </summary>
public class ActionRunWait : ActionRun
{
    private float mDuration;

    public ActionRunWait(MonoBehaviour behaviour, float duration) : base(behaviour)
    {
        mDuration = duration;
    }

    protected override IEnumerator OnRun()
    {
        return Interval(mDuration, null);
    }
}
