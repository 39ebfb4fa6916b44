using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Base of the tween actions. Run starts the action as a coroutine of the MonoBehaviour given to
/// the constructor; actions placed inside a sequence, spawn or repeat are stepped by that parent's
/// coroutine instead of their own. Every action yields only null, one frame at a time, so parents
/// can step several children side by side.
/// </summary>
public abstract class ActionRun
{
    public delegate void DoneCallback(ActionRun action);

    public delegate void StartCallback(ActionRun action);

    /// <summary>
    /// Called when the action finishes on its own, not when it is stopped. It may be set after
    /// Run, because a timed action always waits at least one frame before it finishes.
    /// </summary>
    public DoneCallback doneCallback;

    /// <summary>
    /// Called when the action starts, before it reads the values it animates from.
    /// </summary>
    public StartCallback startCallback;

    /// <summary>
    /// Float sums of Time.deltaTime fall a hair short of whole durations (60 frames of 1/60 s add
    /// up to just under 1), so a duration counts as reached within this margin.
    /// </summary>
    private const float kTimeEpsilon = 0.001f;

    protected MonoBehaviour mBehaviour;

    private Coroutine mCoroutine;

    protected ActionRun(MonoBehaviour behaviour)
    {
        mBehaviour = behaviour;
    }

    public void Run()
    {
        mCoroutine = mBehaviour.StartCoroutine(Execute());
    }

    /// <summary>
    /// Stops the running coroutine; no callback is called.
    /// </summary>
    public virtual void Stop()
    {
        if (mCoroutine != null)
        {
            // A behaviour already destroyed has no coroutines left to stop.
            if (mBehaviour != null)
            {
                mBehaviour.StopCoroutine(mCoroutine);
            }
            mCoroutine = null;
        }
    }

    /// <summary>
    /// The whole action: start callback, the action's own steps, done callback. Parents step this
    /// enumerator themselves to run a child inside their coroutine.
    /// </summary>
    public IEnumerator Execute()
    {
        if (startCallback != null)
        {
            startCallback(this);
        }
        IEnumerator steps = OnRun();
        while (steps.MoveNext())
        {
            yield return steps.Current;
        }
        mCoroutine = null;
        if (doneCallback != null)
        {
            doneCallback(this);
        }
    }

    /// <summary>
    /// The action's own steps, called when the action starts.
    /// </summary>
    protected abstract IEnumerator OnRun();

    /// <summary>
    /// Waits duration seconds frame by frame and calls step with the progress 0..1 after each
    /// frame, the last call with exactly 1. A duration of 0 finishes on the next frame.
    /// </summary>
    protected IEnumerator Interval(float duration, Action<float> step)
    {
        float elapsed = 0f;
        bool finished;
        do
        {
            yield return null;
            elapsed += Time.deltaTime;
            finished = elapsed >= duration - kTimeEpsilon;
            if (step != null)
            {
                step(finished ? 1f : elapsed / duration);
            }
        }
        while (!finished);
    }
}
