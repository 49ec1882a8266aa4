/*
 * Shows or hides a heart animation object from a flag and a requested state, and reads the current
 * state back from that animated component.
 */
using UnityEngine;

public class Heart
{
    private HeartMonobehaviour heartMonobehaviour;
    private PanelCharacterHandler panelCharacterHandler;

    public Heart(HeartMonobehaviour heartMonobehaviour, PanelCharacterHandler panelCharacterHandler)
    {
        this.heartMonobehaviour = heartMonobehaviour;
        this.panelCharacterHandler = panelCharacterHandler;
    }

    public HeartMonobehaviour.AnimationType State { get { return heartMonobehaviour.CurrentTypeAnim; } }

    /// <summary>
    /// Both a false flag and the None state lead to Hide, so State reads None afterwards.
    /// </summary>
    public void Init(bool isHeart, HeartMonobehaviour.AnimationType state)
    {
        if (isHeart && state != HeartMonobehaviour.AnimationType.None)
            heartMonobehaviour.Init(state);
        else
            heartMonobehaviour.Hide();
    }

    public void ChangeState(HeartMonobehaviour.AnimationType state)
    {
        // As in Init above, None hides the heart.
        Init(true, state);
    }
}
