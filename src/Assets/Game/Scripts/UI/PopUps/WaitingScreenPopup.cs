/*
 * A waiting popup that, on each appearance, refreshes the shared background and activates one
 * randomly chosen animation from the list, avoiding the one it showed last time.
 */
using System.Collections.Generic;
using EvdeNex.NavigationController.Popup;
using UnityEngine;

namespace Assets.Game.Scripts.UI.PopUps
{
  [System.Serializable]
  public class WaitingScreenPopup : BasePopup
  {
    public List<SkeletonAnimation> AnimationsList;

    /// <summary>
    /// -1 means no animation has been shown yet, so the first pick is never rejected.
    /// </summary>
    private int _lastAnimationNumber = -1;

    protected override void Awake()
    {
      base.Awake();
      var canvas = GetComponentInChildren<Canvas>();
      canvas.worldCamera = Camera.main;
    }

    public override void StartingAppearingAction(bool isAnimated = true)
    {
      base.StartingAppearingAction(isAnimated);
    
      RefreshBackground();
      RefreshMobAnimation();
    }

    private void RefreshBackground()
    {
      BackgroundController.RefreshBackground();
    }

    private void RefreshMobAnimation()
    {
      int animationNumber;

      // Redraws until the pick differs from the last one; with a single entry the loop exits at
      // once instead of spinning forever.
      do
      {
        animationNumber = Random.Range(0, AnimationsList.Count);
      } while (AnimationsList.Count > 1 && _lastAnimationNumber == animationNumber);
 
      for (int i = 0; i < AnimationsList.Count; i++)
      {
        AnimationsList[i].gameObject.SetActive(i == animationNumber);
      }

      _lastAnimationNumber = animationNumber;
    }
  }
}
