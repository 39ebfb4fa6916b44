using UnityEngine;
using System.Collections;

/// <summary>
/// Calls a function and finishes at once, in the same frame; inside a sequence it runs right
/// after the action before it ends.
/// </summary>
public class ActionRunCallFunc : ActionRun
{
    public delegate void CallFunc();

    private CallFunc mFunc;

    public ActionRunCallFunc(MonoBehaviour behaviour, CallFunc func) : base(behaviour)
    {
        mFunc = func;
    }

    protected override IEnumerator OnRun()
    {
        if (mFunc != null)
        {
            mFunc();
        }
        yield break;
    }
}
