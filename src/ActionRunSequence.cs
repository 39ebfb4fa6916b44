using UnityEngine;
using System.Collections;

/// <summary>
/// Runs its actions one after another; the next one starts in the frame the previous one ends.
/// </summary>
public class ActionRunSequence : ActionRun
{
    private ActionRun[] mActions;

    public ActionRunSequence(MonoBehaviour behaviour, params ActionRun[] actions) : base(behaviour)
    {
        mActions = actions;
    }

    protected override IEnumerator OnRun()
    {
        for (int i = 0; i < mActions.Length; i++)
        {
            IEnumerator steps = mActions[i].Execute();
            while (steps.MoveNext())
            {
                yield return steps.Current;
            }
        }
    }

    public override void Stop()
    {
        base.Stop();
        for (int i = 0; i < mActions.Length; i++)
        {
            mActions[i].Stop();
        }
    }
}
