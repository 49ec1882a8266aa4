/*
 * Countdown timer that reports the seconds left. Start uses game time and relies on the caller to
 * call Tick every frame. StartUnscaled uses real time and runs its own per-frame loop as a
 * coroutine on the EmbedObject singleton, passing each remaining value to tickAction. In both
 * modes the timer stops and raises EventTimerElapsed once the remaining time reaches zero, and
 * TriggerPauseState and AddTime move the stored start time rather than the duration.
 */
using System;
using System.Collections;
using UnityEngine;

public class CzTimer
{
    public bool IsStarted
    {
        get;
        private set;
    }

    public event Action EventTimerElapsed;

    private float _timerTimeSeconds;
    private float _startTimerTime;
    private float _startPauseTime;
    private bool _isUnscaled;
    /// <summary>
    /// Stays at -1 until the first tick, so calling Tick before Start returns -1.
    /// </summary>
    private float _currentTimerTime = -1f;

    public void StartUnscaled (float timeSeconds, Action<float> tickAction)
    {
        // The coroutine runs on EmbedObject, so it stops if that object is destroyed or
        // deactivated.
        SingletonGameObject<EmbedObject>.Instance.StartCoroutine (StartUnscaledAsync(timeSeconds, tickAction));
    }

    public void Start(float timeSeconds)
    {
        _timerTimeSeconds = timeSeconds;
        _startTimerTime = Time.time;
        _isUnscaled = false;
        IsStarted = true;
    }

    public bool TriggerPauseState()
    {
        IsStarted = !IsStarted;
        // Uses the same clock the timer was started with.
        float time = _isUnscaled ? Time.realtimeSinceStartup : Time.time;

        if (IsStarted == true)
        {
            // Resuming moves the start forward by the paused span: a 10 s timer started at 10,
            // paused at 12 and resumed at 15 gets a start of 13 and still has 8 s left.
            _startTimerTime += time - _startPauseTime;
        }
        else
        {
            _startPauseTime = time;
        }

        return IsStarted;
    }

    public float Tick()
    {
        if (IsStarted)
        {
            _currentTimerTime = _timerTimeSeconds - (Time.time - _startTimerTime);

            if (_currentTimerTime <= 0f)
            {
                IsStarted = false;
                EventTimerElapsed.SafeInvoke();
            }
        }

        return _currentTimerTime;
    }

    private IEnumerator StartUnscaledAsync(float timeSeconds, Action<float> tickAction)
    {
        IsStarted = true;
        _timerTimeSeconds = timeSeconds;
        _startTimerTime = Time.realtimeSinceStartup;
        _isUnscaled = true;

        // A pause keeps the loop running on the last time left; it ends once the time has run out.
        while (IsStarted || _currentTimerTime > 0f)
        {
            tickAction.SafeInvoke(RealTimeTick());

            yield return 0;
        }
    }

    private float RealTimeTick()
    {
        if (IsStarted)
        {
            _currentTimerTime = _timerTimeSeconds - (Time.realtimeSinceStartup - _startTimerTime);

            if (_currentTimerTime <= 0f)
            {
                IsStarted = false;
                EventTimerElapsed.SafeInvoke();
            }
        }

        return _currentTimerTime;
    }

    public void AddTime(float time)
    {
        // A later start leaves more time: AddTime(2) adds 2 s to what remains, and a negative
        // value shortens it.
        _startTimerTime += time;
    }
}
