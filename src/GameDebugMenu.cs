/*
 * Adds debug menu entries that start a time game or wipe saved player data. Starting a game first
 * closes any open popup, then loads the time game scene, passing the current GameSceneHandler
 * along, and a one-shot scene-loaded handler shows the HUD.
 */
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using UnityEngine;

public class GameDebugMenu : DebugMenu<GameDebugMenu>
{
    protected override void Init()
    {
        base.Init();
        this._rootMenu.Add("Start time game", this.StartTimeGame);
        this._rootMenu.Add("Clear user profile", delegate
        {
            // Wipes every PlayerPrefs key before resetting the in-memory profile.
            PlayerPrefs.DeleteAll();
            ServicesLocator.GameStorageService.PlayerProfile.Reset();
        });
    }

    protected void StartTimeGame()
    {
        if (NavigationController.CurrentPopup != null)
        {
            NavigationController.CloseCurrentPopUp(true, this.OnPoUpClosedBeforeStartingTimeLevel, true);
        }
        else
        {
            this.OnPoUpClosedBeforeStartingTimeLevel(null);
        }
    }

    private void OnPoUpClosedBeforeStartingTimeLevel(BasePopup popUp)
    {
        // Sets time scale back to 1 so the loaded scene runs at normal speed even if it was paused
        // or slowed.
        Time.timeScale = 1f;
        NavigationController.EventSceneLoaded += this.OnSceneLoaded;      
        var preloadedInstantites = new System.Collections.Generic.List<Object>();
        preloadedInstantites.Add(Object.FindObjectOfType<GameSceneHandler>());

        NavigationController.LoadScene(SceneType.TimeGame, paramsObjects: preloadedInstantites);
    }

    private void OnSceneLoaded(BaseScene scene)
    {
        // Unsubscribes first, so this handler runs for this one load only.
        NavigationController.EventSceneLoaded -= this.OnSceneLoaded;

        var gameSceneHandler = scene as GameSceneHandler;
        // The HUD is turned on only for levels that are not test levels.
        if (!gameSceneHandler.GameFieldHandler.LevelPathHandler.IsTestLevel)
            gameSceneHandler.HudCanvas.gameObject.SetActive(true);
    }
}
