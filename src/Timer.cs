using UnityEngine;

/// <summary>
/// Game clock driven by InjectTimeDelta: the time only grows while the timer is started, and
/// onSecChanged fires once each time the whole-second part of elapsedTime changes that way.
/// </summary>
public class Timer
{
    private bool mIsRunning;
    private float mElapsedTime;
    private int mLastWholeSecs;

    public System.Action<Timer> onSecChanged { get; set; }

    /// <summary>
    /// Setting it moves the clock without firing onSecChanged.
    /// </summary>
    public float elapsedTime
    {
        get { return mElapsedTime; }
        set
        {
            mElapsedTime = value;
            mLastWholeSecs = Mathf.FloorToInt(value);
        }
    }

    public void StartTimer()
    {
        mIsRunning = true;
    }

    public void StopTimer()
    {
        mIsRunning = false;
    }

    /// <summary>
    /// Sets the time to secs and leaves the timer started or stopped as it was.
    /// </summary>
    public void ResetTimer(float secs = 0f)
    {
        elapsedTime = secs;
    }

    public void InjectTimeDelta(float delta)
    {
        if (!mIsRunning)
        {
            return;
        }
        mElapsedTime += delta;
        int wholeSecs = Mathf.FloorToInt(mElapsedTime);
        if (wholeSecs != mLastWholeSecs)
        {
            mLastWholeSecs = wholeSecs;
            if (onSecChanged != null)
            {
                onSecChanged(this);
            }
        }
    }
}
