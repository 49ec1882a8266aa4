/*
 * Runs a settings panel with sound and music toggles, a restore-purchases button and a link to
 * control settings. Showing activates the elements, subscribes the toggle handlers and, after a
 * short delay, sets each toggle from the saved mute flags; hiding removes the subscriptions. The
 * handlers write the mute flags back to the player profile and set audio category volumes, and
 * restore results come back through a callback that shows a popup.
 */
using System;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;

namespace Assets.Game.Scripts.UI.PopUps
{
    public class UISettings : AnimatedUiElement
    {
        [SerializeField] public Animator _settingsAnimator;

        [SerializeField]
        private CToggleButton _soundButton;
        [SerializeField] private CToggleButton _musicButton;

        [SerializeField] private RestoreButtonBehaviour _restorePurchaseButton;

        public GameObject Elements;

        protected override void PlayOpenAnimation()
        {
            _settingsAnimator.SetBool("IsSettingsOpened", true);
        }

        protected override void PlayCloseAnimation()
        {
            _settingsAnimator.SetBool("IsSettingsOpened", false);
        }

        protected override bool IsClosingAnimation()
        {
            return _settingsAnimator.GetCurrentAnimatorStateInfo(0).IsName("UPButtonsClose");
        }

        protected override bool IsOpeningAnimation()
        {
            return _settingsAnimator.GetCurrentAnimatorStateInfo(0).IsName("UPButtonsOpen");
        }

        [SerializeField]
        public CButton ResumeButton;

        public override void Show(Action onOpenedCallback = null)
        {
            // The IsOpened guard keeps subscriptions paired with Hide, so repeated Show calls do
            // not add the handlers twice.
            if (!IsOpened)
            {
                Elements.SetActive(true);

                // A pressed toggle means muted; each toggle's state is applied 0.15 seconds after
                // the elements are activated.
                DelaysManager.Instance.ScheduleAction(
                    () => { SoundButton.IsPressed = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsSoundMuted; },
                    0.15f);
                DelaysManager.Instance.ScheduleAction(
                    () => { MusicButton.IsPressed = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsMusicMuted; },
                    0.15f);

                _soundButton.PressedEvent += OnSoundButton;
                _musicButton.PressedEvent += OnMusicButton;
            }

            base.Show(onOpenedCallback);
        }

        public override void Hide(Action onClosedCallback = null)
        {
            if (IsOpened)
            {
                Elements.SetActive(false);
                _soundButton.PressedEvent -= OnSoundButton;
                _musicButton.PressedEvent -= OnMusicButton;
            }

            base.Hide(onClosedCallback);
        }

        public void OnRestorePurchasesButtonPressed()
        {
            // The button stays disabled until OnPurchaseRestored runs, which re-enables it
            // whatever the result.
            _restorePurchaseButton.Disable();
            ServicesLocator.IapStoreService.RestorePurchases(OnPurchaseRestored);
        }

        private void OnPurchaseRestored(bool success)
        {
            Debug.Log($"UISettings.OnPurchaseRestored: {success}");
            _restorePurchaseButton.Enable();

            // Success shows the restored text; a failure shows the connection error text, and the
            // popup's single button closes it.
            NavigationController.OpenOneButtonSimplePopUp(success ? LocalizedText.PurchasesRestored : LocalizedText.SocialServiceConnectErrorId,
                () => { NavigationController.CloseCurrentPopUp(); }, true);
        }

        private void OnSoundButton(CToggleButton button)
        {
            ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsSoundMuted = button.IsPressed;
            // Sound is all or nothing: 0 when muted, 1 otherwise.
            ServicesLocator.AudioService.GetCategory("GameSounds").Volume = button.IsPressed ? 0 : 1;
        }

        private void OnMusicButton(CToggleButton button)
        {
            var balanceContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>();

            ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsMusicMuted = button.IsPressed;
            var gameMusicCategory = ServicesLocator.AudioService.GetCategory("GameMusic");
            // Unmuted music returns to the level volume while a level is moving or paused, and to
            // the menu volume otherwise, both taken from balance settings.
            gameMusicCategory.Volume = button.IsPressed
                ? 0
                : GameSceneHandler.IsLevelMovingStarted || GameSceneHandler.IsPaused
                    ? balanceContainer.LevelMusicVolume
                    : balanceContainer.MenuMusicVolume;
        }

        public void OnChangeControlButton()
        {
            NavigationController.OpenPopUp(PopupType.ControlSettings, null, true);
        }

        public CToggleButton SoundButton
        {
            get { return _soundButton; }
        }

        public CToggleButton MusicButton
        {
            get { return _musicButton; }
        }
    }
}
