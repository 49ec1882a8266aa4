/*
 * Ends a timed game by showing its score and crediting that score as lives, and sends the player
 * to the main menu from its home button.
 */
using System;
using System.Collections.Generic;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.UI.PopUps;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;

public class TimeGameOverPopup : MenuPopUpBase
{
    #region Editor fields
    [SerializeField] private CLabel _livesResultLabel;
    #endregion

    private GameSceneHandler _paidGame;

    #region Super override
    public override void StartingAppearingAction(bool isAnimated = true)
    {
        base.StartingAppearingAction(isAnimated);

        _livesResultLabel.Text = GameSceneHandler.CurrentScore.ToString();
        // A game pays its score once, not again when the popup comes back from one opened on top.
        if (_paidGame == GameSceneHandler) return;
        _paidGame = GameSceneHandler;
        // Example: a score of 12 adds 12 lives, and analytics receives the new total and the 12
        // gained.
        ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber += GameSceneHandler.CurrentScore;
        ServicesLocator.AnalyticService.HeartNumberChanged(ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber, GameSceneHandler.CurrentScore);
    }

	public void OnHomeButtonPressed()
    {
        // Presses during the closing animation are ignored.
        if (IsDisappearing) return;

        // The game handler is passed on to the main menu, which opens without animation.
        NavigationController.OpenPopUp(PopupType.MainMenu, new List<UnityEngine.Object>{GameSceneHandler}, isAnimated: false);
    }
    #endregion
}
