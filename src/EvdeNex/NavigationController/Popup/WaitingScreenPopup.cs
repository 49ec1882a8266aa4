/*
 * Shows a waiting popup that restyles itself each time it starts appearing. It asks
 * BackgroundController for the current background, shows its sprite, and tints the label with the
 * color configured for that background type. It then shows one randomly picked skeleton animation
 * and avoids repeating the previous pick when more than one exists. Awake binds the child canvas
 * to the main camera.
 */
using System;
using System.Collections.Generic;
using EvdeNex.CUIElements;
using UnityEngine;
using UnityEngine.UI;

namespace EvdeNex.NavigationController.Popup
{
    [Serializable]
    public class WaitingScreenPopup : BasePopup
    {
        [SerializeField]
        private Image _backgroundImage = null;
        [SerializeField]
        private List<SkeletonAnimation> _animationsList = null;
        [SerializeField]
        private CLabel _label = null;
        [SerializeField]
        private List<LabelSettings> _labelsSettings = null;

        /// <summary>
        /// Index of the animation shown last time; -1 means none yet, so the first pick is
        /// unrestricted.
        /// </summary>
        private int _lastAnimationNumber = -1;

        protected override void Awake()
        {
            base.Awake();

            Canvas canvas = GetComponentInChildren<Canvas>();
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
            GameBackgroundSettingInfo backgroundInfo = BackgroundController.RefreshBackground();
            _backgroundImage.sprite = backgroundInfo.BackgroundSprite;

            LabelSettings labelSettings = _labelsSettings.Find((settings) => settings.BackgroundType == backgroundInfo.Type);
            _label.Color = labelSettings.Color;
        }

        private void RefreshMobAnimation()
        {
            int randomAnimation;
            // Rerolls while the pick equals the last one, e.g. with 3 animations and last 1, a
            // roll of 1 repeats until 0 or 2; with a single animation the loop stops at once.
            do
            {
                randomAnimation = UnityEngine.Random.Range(0, _animationsList.Count);
            } while(_animationsList.Count > 1 && _lastAnimationNumber == randomAnimation);

            // Activates only the chosen animation and deactivates every other one.
            for(int i=0; i < _animationsList.Count; i++)
            {
                _animationsList[i].gameObject.SetActive(i == randomAnimation);
            }

            _lastAnimationNumber = randomAnimation;
        }

        [Serializable]
        private class LabelSettings
        {
            [SerializeField]
            private GameBackgroundSettingInfo.BackgroundType _backgroundType = GameBackgroundSettingInfo.BackgroundType.Blowballs;
            [SerializeField]
            private Color _color = Color.gray;

            public GameBackgroundSettingInfo.BackgroundType BackgroundType { get { return _backgroundType; } }
            public Color Color { get { return _color; } }
        }
    }
}
