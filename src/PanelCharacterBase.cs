/*
 * Base component for panel characters. It exposes the panel type, effects list and touch area set
 * in the inspector. It remembers the touch area's starting position so that position can be
 * restored later. It plays Spine animations chosen by panel state, with an optional callback on
 * completion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;

[Serializable]
public class PanelCharacterBase : MonoBehaviour {

    [SerializeField] private PanelType _type = PanelType.Usual;
    [SerializeField] private List<EffectType> _effectsList;
    [SerializeField] private TouchArea _touchArea;

    private SkeletonAnimation _skeletonAnimation;
    private Action<Spine.AnimationState, int, int> _animationComplitedCallback;
    private Vector2 _defaultTauchedColliderPosition;

	private void Start ()
	{
	    // Captured in Start, so ResetTouchColliderPositionToDefault returns the touch area to
	    // where it was when the object started.
	    _defaultTauchedColliderPosition = _touchArea.gameObject.transform.position;
    }

    public void ResetTouchColliderPositionToDefault()
    {
        _touchArea.gameObject.transform.position = _defaultTauchedColliderPosition;
    }

    public void PlayAnimationByPanelState(PanelState panelState, bool isLooped, float timeScale = 1.0f, int trackIndex = 0, Action<Spine.AnimationState, int, int> callback = null)
    {
        // The animation name is the PanelState name in lower case. If the skeleton has no such
        // animation, nothing is reset or played and the callback is not stored.
        var animation = SkeletonAnimation.state.Data.SkeletonData.FindAnimation(panelState.ToString().ToLower());
        if (animation != null)
        {
            SkeletonAnimation.Reset();
            _animationComplitedCallback = callback;
            // The handler unsubscribes itself on the first completion, so even a looped animation
            // reports to the callback only once.
            SkeletonAnimation.state.Complete += OnAnimationComplited;
            SkeletonAnimation.state.TimeScale = timeScale;
            SkeletonAnimation.state.SetAnimation(trackIndex, animation, isLooped);
        }
    }

    public void OnAnimationComplited(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        SkeletonAnimation.state.Complete -= OnAnimationComplited;
        _animationComplitedCallback.SafeInvoke(state, trackIndex, loopCount);
    }

    public PanelType Type
    {
        get { return _type; }
    }

    public List<EffectType> EffectsList
    {
        get { return _effectsList; }
    }

    public TouchArea TouchArea
    {
        get { return _touchArea; }
    }

    public SkeletonAnimation SkeletonAnimation
    {
        // Finds the first SkeletonAnimation on this object or its children on first use and caches
        // it.
        get { return _skeletonAnimation ?? (_skeletonAnimation = GetComponentInChildren<SkeletonAnimation>()); }
    }
}
