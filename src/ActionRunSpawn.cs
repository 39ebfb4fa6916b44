using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs its actions together, all starting in the same frame, and finishes in the frame the last
/// of them finishes.
/// </summary>
public class ActionRunSpawn : ActionRun
{
    private List<ActionRun> mActions;

    public ActionRunSpawn(MonoBehaviour behaviour, params ActionRun[] actions) : base(behaviour)
    {
        mActions = new List<ActionRun>(actions);
    }

    public ActionRunSpawn(MonoBehaviour behaviour, List<ActionRun> actions) : base(behaviour)
    {
        mActions = new List<ActionRun>(actions);
    }

    protected override IEnumerator OnRun()
    {
        List<IEnumerator> running = new List<IEnumerator>();
        for (int i = 0; i < mActions.Count; i++)
        {
            running.Add(mActions[i].Execute());
        }
        while (true)
        {
            // Each pass moves every unfinished action one frame on; finished ones are dropped.
            int i = 0;
            while (i < running.Count)
            {
                if (running[i].MoveNext())
                {
                    i++;
                }
                else
                {
                    running.RemoveAt(i);
                }
            }
            if (running.Count == 0)
            {
                yield break;
            }
            yield return null;
        }
    }

    public override void Stop()
    {
        base.Stop();
        for (int i = 0; i < mActions.Count; i++)
        {
            mActions[i].Stop();
        }
    }
}
