/*
 * Plays named Spine animations on a ball's child SkeletonAnimation and returns completion through
 * one optional callback. PlayAnimation looks up the name and does nothing if it is not found.
 * Otherwise it resets the skeleton, stores the callback, subscribes to Complete, and starts the
 * animation on the given track at the given time scale.
 */
using System;
using UnityEngine;
using Assets.Game.Scripts.Characters;
using Assets.Game.Scripts.Services;

public class PlayerCharacterBallTypeBase : MonoBehaviour
{
  [SerializeField]
  private BallType _type;

  private SkeletonAnimation _skeletonAnimation;
  private Action<Spine.AnimationState, int, int> _animationComplitedCallback;

  public BallType Type { get { return _type; } }
  public SkeletonAnimation SkeletonAnimation
  {
    get
    {
      // Looked up on first use and then cached.
      return _skeletonAnimation ?? ( _skeletonAnimation = GetComponentInChildren<SkeletonAnimation>() );
    }
  }

  public void PlayAnimation( string animationName, bool isLooped, float timeScale = 1.0f, int trackIndex = 0, Action<Spine.AnimationState, int, int> callback = null )
  {
    Spine.Animation animation = SkeletonAnimation.state.Data.SkeletonData.FindAnimation( animationName );

    if( animation != null )
    {
      SkeletonAnimation.Reset();

      _animationComplitedCallback = callback;
      SkeletonAnimation.state.Complete += OnAnimationComplited;

      SkeletonAnimation.state.TimeScale = timeScale;
      SkeletonAnimation.state.SetAnimation( trackIndex, animation, isLooped );
    }
  }

  public void OnAnimationComplited( Spine.AnimationState state, int trackIndex, int loopCount )
  {
    // Unsubscribes on the first completion, so each PlayAnimation call reports at most once.
    SkeletonAnimation.state.Complete -= OnAnimationComplited;

    _animationComplitedCallback.SafeInvoke( state, trackIndex, loopCount );
  }
}
