/*
 * Countdown shown before a game continues. StartTimer runs a CzTimer for _secondsForContinueGame
 * seconds, Update ticks it and writes the rounded seconds to a label, and an animator bool shows
 * or hides the widget. TriggerActiveState pairs hiding or showing with pausing or resuming the
 * timer.
 */
using System;
using Assets;
using Assets.Game.Scripts.Services;
using EvdeNex;
using EvdeNex.CUIElements;
using UnityEngine;

public class UIContinueTimer : MonoBehaviour
{
    [SerializeField]
    private CLabel _timerLabel;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private int _secondsForContinueGame = 3;

	private Action _onTimerElapsedCallbak;

    public CzTimer Timer { get; private set; }

    // Use this for initialization
    void Start () {
	    // Created in Start, so StartTimer and TriggerActiveState need Start to have run.
	    Timer = new CzTimer();
	}
	
	// Update is called once per frame
	void Update () {
	    if (Timer.IsStarted)
	    {
            var time = Timer.Tick();
            int convertedTimerTime = (int)Math.Round((decimal)time, MidpointRounding.ToEven);
	        // A value that rounds to 0 (0.5 or less) leaves the previous number on the label.
	        if (convertedTimerTime != 0)
	        {
	            _timerLabel.Text = convertedTimerTime.ToString();
	        }
	    }
	}

	public void StartTimer(Action elapsedCallback)
	{
        Timer.EventTimerElapsed += OnTimerEllapsed;
        _onTimerElapsedCallbak = elapsedCallback;

        Timer.Start(_secondsForContinueGame);
        Show();
    }

	public void TriggerActiveState()
	{
	    // The animator state is chosen from IsStarted before the pause state is toggled.
	    if (Timer.IsStarted)
	    {
            Hide();
        }
	    else
	    {
            Show();
        }
        Timer.TriggerPauseState();
	}

    private void Show()
    {
        // The scale is reset to one before the animator is set active.
        _animator.transform.localScale = Vector2.one;

        _animator.SetBool("IsActive", true);
    }

    private void Hide()
    {
        _animator.SetBool("IsActive", false);
    }

    private void OnTimerEllapsed()
    {
        Hide();

        Timer.EventTimerElapsed -= OnTimerEllapsed;
		_onTimerElapsedCallbak.SafeInvoke();
    }
}
