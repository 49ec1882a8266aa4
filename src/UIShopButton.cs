/*
 * A shop toggle button that also plays connector and heart animations. A press fires the stretch
 * trigger on every connector animator. Every UI state set on this button is copied to the linked
 * second shop button, if one is assigned.
 */
using Assets.Game.Scripts.Services;
using EvdeNex;
using System.Collections.Generic;
using EvdeNex.CUIElements;
using UnityEngine;
using UnityEngine.UI;

public class UIShopButton : CToggleButton
{
    protected const string ConnectorsTriggerName = "BCStretchTrigger";

    [SerializeField]
    private Animator _activeHeartAnimator;

    [SerializeField]
    private Image _topHeartImage;

    [SerializeField]
    private CButton _otherShopButton;

    [SerializeField]
    private List<Animator> _connectorsAnimatorsList = new List<Animator>();

    protected void Start()
    {
        base.Start();
    }

    protected override void OnButtonPressedAction()
    {
        base.OnButtonPressedAction();

        _connectorsAnimatorsList.ForEach(animator => animator.SetTrigger(ConnectorsTriggerName));
    }

    /// <summary>
    /// Does nothing unless both the heart image and its animator are assigned.
    /// </summary>
    public void ActivateHeartAnimation()
    {
        if (_topHeartImage != null && _activeHeartAnimator != null)
        {
            _topHeartImage.gameObject.SetActive(true);
            _activeHeartAnimator.enabled = true;
        }
    }

    public void DeactivateHeartAnimation()
    {
        if (_topHeartImage != null && _activeHeartAnimator != null)
        {
            _topHeartImage.gameObject.SetActive(false);
            _activeHeartAnimator.enabled = false;
            // Resets the scale left by the stopped animation, so the heart does not stay part way
            // through a pulse.
            _activeHeartAnimator.gameObject.transform.localScale = Vector3.one;
        }
    }

    protected override void OnUIStateSettedAction(UIStates state)
    {
        base.OnUIStateSettedAction(state);

        if (_otherShopButton != null)
        {
            // Copying the state keeps the two shop buttons enabled or disabled together.
            _otherShopButton.SetState(state);
        }
    }
}
