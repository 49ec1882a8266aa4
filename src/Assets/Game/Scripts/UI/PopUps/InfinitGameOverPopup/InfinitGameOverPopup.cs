/*
 * Drives the endless-mode game-over popup: it shows the score and the best score, offers a revive
 * paid in lives, and may show a share panel. OnParametersChangedAction sets up the revive button
 * and the score panel and stores a new best score. OnAppearedAction then records the session's
 * control type and decides on the share panel. Later events (ad closed, purchase done, social data
 * loaded) compare the stored control type with that recorded one, and the revive buttons stay
 * disabled if it has changed. Pressing revive spends lives and closes the popup, and the close
 * callback revives the character.
 */
using System;
using Assets.PrisaNor.Plugins;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;

namespace Assets.Game.Scripts.UI.PopUps.InfinitGameOverPopup
{
    public class InfinitGameOverPopup : MenuPopUpBase
    {
        [SerializeField] private CLabel _scoreLabel;

        [SerializeField] private CLabel _bestScoreLabel;

        [SerializeField] private GameObject _scorePanelObject;

        [SerializeField] private UIReviveButton _reviveOfLivesButton;

        [SerializeField] public UIReviveDialog ReviveDialog;

        [SerializeField] private CButton _reviveRestartButton;

        /// <summary>
        /// Whether the lives revive is offered; it starts true, is set only by SetReviveButton, and
        /// gates every refresh of the lives label.
        /// </summary>
        private bool _isRevivingOfLivesAvaliable = true;

        /// <summary>
        /// Set in OnParametersChangedAction before the stored best is overwritten, and read by
        /// OnAppearedAction to decide whether to offer a rewarded share.
        /// </summary>
        private bool _isBestScore;

        [SerializeField] Color _bestScoreColor = Color.yellow;
        [SerializeField] Color _scoreColor = Color.cyan;

        /// <summary>
        /// Control type recorded when the popup appears outside an active session; later checks
        /// enable the revive buttons only while the stored control type still equals it.
        /// </summary>
        private PlayerCharacterStepController.StepVariation _sessionControlType;

        protected override void OnParametersChangedAction()
        {
            base.OnParametersChangedAction();
            // The lives revive is offered only outside the tutorial and only when the game handler
            // allows the revive screen.
            SetReviveButton(!GameSceneHandler.IsTutorialActive && GameSceneHandler.CanReviveScreenShow);

            if (_isRevivingOfLivesAvaliable)
            {
                _reviveOfLivesButton.RefreshReviveLivesLabel(GameSceneHandler.RevivingNumberLives);
            } 
            
            int score = GameSceneHandler.CurrentScore;
            
            // A zero or negative score hides the score panel and returns early, so no best score
            // is stored or reported and the social panel gets no score.
            if (score <= 0)
            {
                _isBestScore = false;
                _scorePanelObject.SetActive(false);
                return;
            }

            _scoreLabel.Text = score.ToString();

            GameSessionDataContainer = ServicesLocator.GameStorageService.
                PlayerProfile.GetContainer<GameSessionDataContainer>();
            
            // The score is compared with the old best before that best is replaced below, so the
            // label still reads the old value; for example, a score of 120 against a best of 100
            // marks a new best, stores 120 and reports it.
            _isBestScore = score > GameSessionDataContainer.InfiniteLevelBestScore;
            
            _bestScoreLabel.Color = _isBestScore ? _bestScoreColor : _scoreColor;
            
            // When the score is not a best, the localized text loses its trailing spaces and gets
            // exactly one space before the old best, so a score of 80 against a best of 100 ends
            // in " 100".
            _bestScoreLabel.Text = _isBestScore ?
             "BestPopUp01ZueId".Localize() : "BestPopUp02ZueId".Localize().TrimEnd(new Char[]{' '}) +" "+ GameSessionDataContainer.InfiniteLevelBestScore;

            _scorePanelObject.SetActive(true);
            
            if (_isBestScore)
            {
                GameSessionDataContainer.InfiniteLevelBestScore = score;
                // The new best is reported to the social service only when the player is signed
                // in; it is stored either way.
                if (ServicesLocator.SocialService.IsAuthenticated)
                {
                    ServicesLocator.SocialService.ReportScore(GameSessionDataContainer.InfiniteLevelBestScore);
                }
            }


            _facebookPanel.SetAchivedScore(score);
        }

       
       public override void OnAppearedAction()
        {
            // A full day or more since the last rewarded share (for example, 30 hours gives 1.25)
            // makes a rewarded share available again this session.
            double days = (DateTime.UtcNow - ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().LastRewardShareDate).TotalDays;
            if (days >= 1)
            {
                GameSceneHandler.IsRewardShareUsedInSession = false;
            }
            
            // Within a running session the revive button is rebuilt against the control type saved
            // earlier, so switching controls while the popup is up removes the lives revive.
            if(IsSessionActive)
            {
                bool isControlEqual = _sessionControlType ==  ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
                SetReviveButton(isControlEqual && GameSceneHandler.CanReviveScreenShow);
            }
            else
            {
                _sessionControlType =  ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
            }
            
            if (!GameSceneHandler.IsRewardShareUsedInSession && !GameSceneHandler.IsTutorialActive)
            {
                // Within a running session the share panel is reopened only if it was already
                // active; otherwise a fresh decision is made.
                if(IsSessionActive)
                {
                    if (_sharePanel.IsActive)
                    {
                        _sharePanel.Show();
                    }
                }
                else
                {
                    // A rewarded share is offered on a new best score or on every Nth round, with
                    // N taken from the balance settings; with N = 3, rounds 3, 6 and 9 qualify.
                    bool isShowRewardDialog = GameSceneHandler.RoundsNumberInSession % ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>().RoundsNumberForActivationBonusSharingLives == 0;
                    GameSceneHandler.IsRewardedShare = _isBestScore || isShowRewardDialog;
                    
                    if (GameSceneHandler.IsRewardedShare)
                    {
                        _sharePanel.Show();
                        ServicesLocator.GeneralShareService.EventShareComplited += OnShareComplited;
                    }
                }
            }

            base.OnAppearedAction();
        }


        protected override void OnPurchaseStarted(IapInfo iapInfo)
        {
            base.OnPurchaseStarted(iapInfo);
            // Both revive buttons stay disabled while a purchase is in progress.
            SetReviveButtonState(UIStates.Disable);
        }
        
        protected override void OnPurchaseComplited(StoreIapInfo iapInfo, PurchaseResultType result)
        {
            base.OnPurchaseComplited(iapInfo, result);
   
         // After a purchase, whatever its result, the buttons come back only if the control type
         // is the one the session started with.
         bool isControlEqual = _sessionControlType ==  ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
            SetReviveButtonState(isControlEqual ? UIStates.Enable : UIStates.Disable);

        }

        protected override void OnLivesUpdated(int lives)
        {
            base.OnLivesUpdated(lives);
            
            if (_isRevivingOfLivesAvaliable)
            {
                _reviveOfLivesButton.RefreshReviveLivesLabel(GameSceneHandler.RevivingNumberLives);
            }
        }

        #region Panel Flow

        public void OnReviveButtonPressed()
        {
            // Taps are ignored while the popup is already disappearing, so a second tap cannot
            // spend lives or close it twice.
            if (IsDisappearing)
            {
               return;
            }
            
            // A revive needs at least RevivingNumberLives lives and more than zero; for example,
            // 10 lives at a cost of 3 passes and leaves 7, while too few lives opens the shop
            // instead.
            bool hasTotalLives = GameSessionDataContainer.LivesNumber >= GameSceneHandler.RevivingNumberLives;
            if (GameSessionDataContainer.LivesNumber != 0 && hasTotalLives)
            {
                ReviveDialog.Hide();
                // OnLivesUpdated is detached before the decrement, so if setting LivesNumber
                // raises that event, this popup does not refresh its label while closing.
                GameSessionDataContainer.EventLivesCountUpdated -= OnLivesUpdated;
                GameSessionDataContainer.LivesNumber -= GameSceneHandler.RevivingNumberLives;
                
                // Analytics gets the new total and the change as a negative number, for example 7
                // and -3.
                ServicesLocator.AnalyticService.HeartNumberChanged(GameSessionDataContainer.LivesNumber, -GameSceneHandler.RevivingNumberLives);
                
                
                GameDataContainer gameDataContainer =
                    ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();                
                
                ++gameDataContainer.MadedReviveCount;
                
                // The character is revived only in OnClosedBeforContinueGame, after this popup has
                // finished closing.
                NavigationController.CloseCurrentPopUp(true, OnClosedBeforContinueGame, true);
            }
            else
            {
                _uiShop.Show();
            }

        }

        public void OnReviveDiscardButtonPressed()
        {
            // Closes the revive dialog and detaches the shop handler, so showing or hiding the
            // shop no longer toggles the dialog.
            ReviveDialog.SetOpen(false, false);
            _uiShop.ShowingChanged -= UiShopOnShowingChanged;

        }
        
        public void OnCloseShopButtonPressed()
        {
            _uiShop.Hide();
        }

        public void OnReplayButtonClicked()
        {
            if(IsDisappearing)
            {
                return;
            }

            Close();
        }

        protected override void AdsServiceOnOnAdOpened()
        {
            SetReviveButtonState(UIStates.Disable);
        }

        protected override void AdsServiceOnOnAdClosed()
        {
            // After an ad closes, the revive buttons come back only if the control type is
            // unchanged.
            bool isControlEqual = _sessionControlType == ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
            SetReviveButtonState(isControlEqual ? UIStates.Enable : UIStates.Disable);
        }
        
        protected override void OnSocialDataLoaded()
        {
            bool isControlEqual =
                _sessionControlType == ServicesLocator.GameStorageService.PlayerProfile
                    .GetContainer<GameDataContainer>().ControlType;
            
            SetReviveButtonState(isControlEqual ? UIStates.Enable : UIStates.Disable);
            base.OnSocialDataLoaded();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs after the popup has closed: it ends the session so the next appearance records a
        /// fresh control type, revives the character, releases the shop button and counts the
        /// death.
        /// </summary>
        private void OnClosedBeforContinueGame(BasePopup popup)
        {
            IsSessionActive = false;
            GameSceneHandler.ReviveCharacter();

           _uiShopButton.IsPressed= false;
            
            GameSceneHandler.DeathCount++;
            
        }
        
        /// <summary>
        /// Shows the lives revive button only when it is allowed and always shows the restart
        /// button; the back-and-close block is requested only when the revive screen may show but
        /// the lives revive is off, for example during the tutorial.
        /// </summary>
        private void SetReviveButton(bool isRevivingOfLivesAvaliable)
        {
            _isRevivingOfLivesAvaliable = isRevivingOfLivesAvaliable;
            _reviveOfLivesButton.gameObject.SetActive(_isRevivingOfLivesAvaliable);
            _reviveRestartButton.gameObject.SetActive(true);
            
            bool isBlockBackAndClose = !isRevivingOfLivesAvaliable && GameSceneHandler.CanReviveScreenShow;
            ReviveDialog.SetOpen(isRevivingOfLivesAvaliable, isBlockBackAndClose);
            
            
            if (isRevivingOfLivesAvaliable)
            {
                // Removing the handler before adding it keeps a single subscription, because this
                // method runs from both OnParametersChangedAction and OnAppearedAction.
                _uiShop.ShowingChanged -= UiShopOnShowingChanged;
                _uiShop.ShowingChanged += UiShopOnShowingChanged;
            }
        }

        /// <summary>
        /// Keeps the revive dialog and the shop from showing together: the dialog hides while the
        /// shop is shown and returns when the shop closes.
        /// </summary>
        private void UiShopOnShowingChanged(bool show)
        {
            if (show)
            {
                ReviveDialog.Hide();
            }
            else
            {
                ReviveDialog.Show();
            }
        }
        
        private void SetReviveButtonState(UIStates state)
        {
            _reviveOfLivesButton.SetState(state);
            _reviveRestartButton.SetState(state);
        }

        /// <summary>
        /// Adds both revive buttons to the base enable or disable, skipping whichever one is passed
        /// as except.
        /// </summary>
        protected override void SetStateAllButtons(bool interactable, CButton except = null)
        {
            base.SetStateAllButtons(interactable, except);

            if (except != _reviveRestartButton)
            {
                _reviveRestartButton.SetState(interactable ? UIStates.Enable : UIStates.Disable);
            }
            if (except != _reviveOfLivesButton)
            {
                _reviveOfLivesButton.SetState(interactable ? UIStates.Enable : UIStates.Disable);
            } 
        }

        #endregion
    }
}
