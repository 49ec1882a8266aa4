/*
 * Static entry point that owns one scene controller and one popup controller. Loading a scene
 * closes all popups, opens the waiting-screen popup and, once it has appeared, runs the
 * asynchronous scene load; when the scene and its waiting items are loaded, the scene appears
 * without animation, the current popup is closed, and EventSceneLoaded fires. Opening a regular
 * popup first puts the current scene into the InteractionDisabled state.
 */
using System;
using System.Collections.Generic;
using Assets.Plugins.ValdariaUtils;
using UnityEngine;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using EvdeNex.NavigationController.WaitingManager;
using SmartLocalization;

namespace EvdeNex.NavigationController
{
    public static class NavigationController
    {
        public static SceneController _sceneController = new SceneController();
        private static PopupController _popUpController = new PopupController();

        private static Action<BasePopup> _popUpOpenedCallback;
        public static event Action<BaseScene> EventSceneLoaded;

        public static void LoadScene(SceneType scene, List<IWaitingItem> thirtPartyWaitingsItems = null, List<UnityEngine.Object> paramsObjects = null)
        {
            _popUpController.CloseAll();

            Action<BasePopup> showWatingScreenCallback = popUp =>
            {
                // A static class cannot run coroutines, so the load runs on the EmbedObject
                // singleton's component.
                SingletonGameObject<EmbedObject>.Instance.StartCoroutine(
                    _sceneController.LoadSceneAsync(scene, paramsObjects, true, OnSceneLoaded, thirtPartyWaitingsItems)
                );
            };

            OpenPopUp(PopupType.WaitingScreen, null, false, true, showWatingScreenCallback);
        }

        private static void OnSceneLoaded(BaseScene scene)
        {
            _sceneController.EventUIElementAppeared += OnSceneAppeared;
            // Shown without animation; the popup is closed only after the scene has appeared.
            _sceneController.Appear(false);
        }

        private static void OnSceneAppeared(BaseUIElement uiElement)
        {
            _sceneController.EventUIElementAppeared -= OnSceneAppeared;
            // Closing is animated, and EventSceneLoaded waits for it to finish.
            _popUpController.CloseCurrentPopUp(true, popUp =>
                {
                    EventSceneLoaded.SafeInvoke(uiElement as BaseScene);
                });
        }

        public static void CloseCurrentPopUp(bool isAnimated = true, Action<BasePopup> closedCallback = null, bool isRevertSavedPopup = true)
        {
            _popUpController.CloseCurrentPopUp(isAnimated, closedCallback, isRevertSavedPopup);
        }

        public static void OpenPopUp(PopupType popUp, List<UnityEngine.Object> paramsObjects = null, bool isNeedSaveCurrent = false, bool isAnimated = true, Action<BasePopup> callback = null)
        {
            DisableCurrentSceneUIElements();
            // Only one opened-callback is held; opening another popup before this one appears
            // replaces it.
            _popUpOpenedCallback = callback;
            _popUpController.EventUIElementAppeared += OnPopUpAppeared;
            _popUpController.OpenWithClosingCurrentIfActive(popUp, paramsObjects, isNeedSaveCurrent, isAnimated);
        }

        /// <summary>
        /// These two dialog variants do not disable scene input.
        /// </summary>
        public static void OpenOneButtonSimplePopUp(string text, Action buttonAction, bool isNeedSaveCurrent = false, bool isAnimated = true, Action<BasePopup> openedCallback = null)
        {
            // The callback goes straight to the popup controller instead of through
            // _popUpOpenedCallback.
            _popUpController.OpenOneButtonSimplePopUp(text, buttonAction, isNeedSaveCurrent, isAnimated, openedCallback);
        }

        public static void OpenTwoButtonSimplePopUp(string text, Action cancelButtonAction, Action confirmButtonAction, bool isNeedSaveCurrent = false, bool isAnimated = true, Action<BasePopup> openedCallback = null)
        {
            _popUpController.OpenTwoButtonSimplePopUp(text, cancelButtonAction, confirmButtonAction, isNeedSaveCurrent, isAnimated, openedCallback);
        }

        /// <summary>
        /// Detaches itself so later appearances, such as restoring a saved popup, do not call the
        /// stored callback again.
        /// </summary>
        private static void OnPopUpAppeared(BasePopup popUp)
        {
            _popUpController.EventUIElementAppeared -= OnPopUpAppeared;
            _popUpOpenedCallback.SafeInvoke(popUp);
        }

        private static void DisableCurrentSceneUIElements()
        {
            // Nothing to disable before the first scene is loaded.
            if (_sceneController.CurrentView == null)
            {    
                return;
            }

            _sceneController.CurrentView.SetState(UIStates.InteractionDisabled);
        }

        public static bool IsPopUpsNavigationStackEmpty
        {
            get { return _popUpController.IsNavigationStackEmpty; }
        }

        public static BasePopup CurrentPopup
        {
            get { return _popUpController.CurrentView; }
        }
    }
}
