/*
 * Shows and breaks a Spine armor bubble: hidden on Awake, a looped "Idle" while shown, and a
 * one-shot "Break" that hides the object when it completes. isBoom records whether the Complete
 * handler is attached, so Hide can detach it.
 */
using UnityEngine;

public class ArmorBubble : MonoBehaviour
{
  private SkeletonAnimation animation;
  private bool isBoom;

  private void Awake()
  {
    animation = GetComponent<SkeletonAnimation>();                  
    gameObject.SetActive( false );
    isBoom = false;
  }

  public void Hide()
  {
    if (isBoom)
    {
      animation.state.Complete -= OnCompleteAnimation;
    }
    isBoom = false;
    gameObject.SetActive(false);
  }

  public void PlayIdle()
  {
    gameObject.SetActive(true);
    animation.state.SetAnimation(0, "Idle", true);
  }

  public void PlayBoom()
  {
    isBoom = true;
    animation.state.Complete += OnCompleteAnimation;
    animation.state.SetAnimation(0, "Break", false);
  }

  void OnCompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
  {
    // Detaches first, so each PlayBoom hides the bubble once.
    animation.state.Complete -= OnCompleteAnimation;
    isBoom = false;
    gameObject.SetActive(false);
  }
}
