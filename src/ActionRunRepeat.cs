using UnityEngine;
using System.Collections;

/// <summary>
/// Runs one action a number of times in a row; a count of -1 repeats it until Stop.
/// </summary>
public class ActionRunRepeat : ActionRun
{
    private ActionRun mAction;

    private int mTimes;

    public ActionRunRepeat(MonoBehaviour behaviour, ActionRun action, int times) : base(behaviour)
    {
        mAction = action;
        mTimes = times;
    }

    protected override IEnumerator OnRun()
    {
        for (int i = 0; mTimes < 0 || i < mTimes; i++)
        {
            IEnumerator steps = mAction.Execute();
            while (steps.MoveNext())
            {
                yield return steps.Current;
            }
        }
    }

    public override void Stop()
    {
        base.Stop();
        mAction.Stop();
    }
}
