/*
 * Timed-mode HUD that only adds an end-game timer label and a lives score label, exposed for other
 * code to drive.
 */
using Assets.Game.Scripts.Services;
using EvdeNex;
using EvdeNex.CUIElements;
using UnityEngine;


public class TimeGameHUDCanvas : HUDCanvas
{
    [SerializeField]
    private CLabel _endGameTimerLabel;
    [SerializeField]
    private CLabel _livesScoreLabel;

    public CLabel EndGameTimerLabel { get { return _endGameTimerLabel; } }
    public CLabel LivesScoreLabel { get { return _livesScoreLabel; } }
}
