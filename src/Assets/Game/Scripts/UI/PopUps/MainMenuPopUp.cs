/*
 * Main menu popup with two ways to start a game: play closes it to begin the endless game, and the
 * time-game button ends the session and loads the time-game scene once the popup has closed. On
 * appearing it follows the game-over popup's share logic, except that a rewarded share needs a
 * non-zero stored best score. Both start buttons are disabled during ads and purchases and enabled
 * again afterwards.
 */
using System;
using Assets.PrisaNor.Plugins;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using EvdeNex;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using UnityEngine;

namespace Assets.Game.Scripts.UI.PopUps
{
    public class MainMenuPopUp : MenuPopUpBase
    {
        [SerializeField] private CButton _playButton;
        [SerializeField] private CButton _timeGameButton;

        /// <summary>
        /// Cleared the first time the close callback takes the first-round branch, so that branch
        /// runs at most once per popup instance.
        /// </summary>
        private bool _isFirstStart = true;


        #region Panel flow

        public void OnPlayButtonClicked()
        {
            if(IsDisappearing)
            {
                return;
            }

            Close();
        }

        public void OnTimeGameButtonClicked()
        {
            if (IsDisappearing)
            {
                return;
            }

            // The session is ended and the share panel hidden before closing, and the scene load
            // waits for the close callback.
            IsSessionActive = false;
            _sharePanel.Hide();
            NavigationController.CloseCurrentPopUp(true, OnCloseBeforeTimeGameAction, true);
        }

        #endregion

        public override void OnAppearedAction()
        {
            double days = (DateTime.UtcNow - ServicesLocator.GameStorageService.
                PlayerProfile.GetContainer<GameDataContainer>().LastRewardShareDate).TotalDays;
            // A day or more since the last rewarded share makes one available again for this
            // session.
            if (days >= 1)
            {
                GameSceneHandler.IsRewardShareUsedInSession = false;
            }

            if (!GameSceneHandler.IsRewardShareUsedInSession && !GameSceneHandler.IsTutorialActive)
            {
                if (IsSessionActive)
                {
                    if (_sharePanel.IsActive)
                    {
                        _sharePanel.Show();
                    }
                }
                else
                {
                    // Unlike the game-over popup, a new best gives no trigger here: the share is
                    // rewarded only on every Nth round, and only when the stored best score is not
                    // zero.
                    bool isShowRewardDialog = GameSceneHandler.RoundsNumberInSession % 
                        ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>().RoundsNumberForActivationBonusSharingLives == 0;
                    GameSceneHandler.IsRewardedShare = (int)ServicesLocator.GameStorageService.
                        PlayerProfile.GetContainer<GameSessionDataContainer>().InfiniteLevelBestScore != 0 && isShowRewardDialog;
                    if (GameSceneHandler.IsRewardedShare)
                    {
                        _sharePanel.Show();
                        ServicesLocator.GeneralShareService.EventShareComplited += OnShareComplited;
                    }
                }
            }

            base.OnAppearedAction();
        }


        protected override void AdsServiceOnOnAdOpened()
        {
            _playButton.SetState(UIStates.Disable);
            _timeGameButton.SetState(UIStates.Disable);
        }

        protected override void AdsServiceOnOnAdClosed()
        {
            _playButton.SetState(UIStates.Enable);
            _timeGameButton.SetState(UIStates.Enable);
        }

        protected override void OnPurchaseStarted(IapInfo iapInfo)
        {
            base.OnPurchaseStarted(iapInfo);
            _playButton.SetState(UIStates.Disable);
            _timeGameButton.SetState(UIStates.Disable);
        }

        /// <summary>
        /// Both start buttons are re-enabled without further checks, whatever the purchase result.
        /// </summary>
        protected override void OnPurchaseComplited(StoreIapInfo iapInfo, PurchaseResultType result)
        {
            base.OnPurchaseComplited(iapInfo, result);
            _playButton.SetState(UIStates.Enable);
            _timeGameButton.SetState(UIStates.Enable);
        }

        /// <summary>
        /// On first start, over the scene the launcher loaded, only the HUD is shown; later starts,
        /// and any after another scene was loaded, use the base behaviour.
        /// </summary>
        protected override void OnCloseBeforeInfinitGameAction(BaseUIElement popUp)
        {
            // The HUD-only path needs both the unused flag and a session on its first round; later
            // rounds, or a flag already cleared, fall through to the base action.
            if (_isFirstStart && GameSceneHandler.RoundsNumberInSession == 1)
            {
                _isFirstStart = false;
                GameSceneHandler.HudCanvas.gameObject.SetActive(true);
            }
            else
            {
                base.OnCloseBeforeInfinitGameAction(popUp);
            }
        }
        
        protected void OnCloseBeforeTimeGameAction(BaseUIElement popUp)
        {
            // Subscribing before the load starts means OnGameSceneLoaded is already attached when
            // the scene-loaded event fires.
            NavigationController.EventSceneLoaded += OnGameSceneLoaded;
            NavigationController.LoadScene(SceneType.TimeGame);
        }

        


        /// <summary>
        /// Extends the base enable or disable to both start buttons, skipping whichever one is
        /// passed as except.
        /// </summary>
        protected override void SetStateAllButtons(bool interactable, CButton except = null)
        {
            base.SetStateAllButtons(interactable, except);

            if (except != _playButton)
            {
                _playButton.SetState(interactable ? UIStates.Enable : UIStates.Disable);
            }

            if (except != _timeGameButton)
            {
                _timeGameButton.SetState(interactable ? UIStates.Enable : UIStates.Disable);
            }
        }
    }
}
