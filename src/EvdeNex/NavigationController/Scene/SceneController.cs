/*
 * Loads a scene by the name of its SceneType value as a coroutine, after starting the current
 * scene's disappearance. The first BaseScene found is initialised, given parameters and its
 * default state, then the callback waits until the scene's own loading and every unfinished extra
 * waiting item have raised EventLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Plugins.ValdariaUtils;
using UnityEngine;
using EvdeNex.NavigationController.WaitingManager;
using Object = UnityEngine.Object;

namespace EvdeNex.NavigationController.Scene
{
    public class SceneController : BaseController<BaseScene>
    {
        private Action<BaseScene> _loadSceneCallback;
        private List<IWaitingItem> _thirtPartyWaitingsItems = new List<IWaitingItem>();

        public SceneController() {}

        public IEnumerator LoadSceneAsync(SceneType scene, List<Object> paramsObjects = null, bool isAnimated = true, 
                                          Action<BaseScene> callback = null, List<IWaitingItem> thirtPartyWaitingsItems = null)
        {
            UnloadCurrentScene(isAnimated);
            AsyncOperation async = Application.LoadLevelAsync(scene.ToString());

            while (async.isDone == false)
            {
                CzDebug.RegistredLog(string.Format("Wainting loading async {0} scene!", scene), GetType(), "LoadSceneAsync");
                // Polls once per frame until the load completes.
                yield return 0;
            }
            CurrentView = GameObject.FindObjectOfType<BaseScene>();
            CurrentView.Init();
            CurrentView.SetAdditionalParams(paramsObjects);
            CurrentView.SetDefaultState();

            _loadSceneCallback = callback;

            _thirtPartyWaitingsItems.Add(CurrentView);
            if (thirtPartyWaitingsItems != null)
            {
                // Only items not yet loaded are waited for.
                _thirtPartyWaitingsItems.AddRange(thirtPartyWaitingsItems.FindAll(item => item.IsLoaded == false));
            }
            // Handlers are attached before StartLoading, so a scene whose loading finishes quickly
            // is not missed.
            _thirtPartyWaitingsItems.ForEach(waitingItem => waitingItem.EventLoaded += OnWaitingItemLoaded);
            CurrentView.StartLoading();
        }

        private void OnWaitingItemLoaded(IWaitingItem waitingItem)
        {
            waitingItem.EventLoaded -= OnWaitingItemLoaded;
            _thirtPartyWaitingsItems.Remove(waitingItem);
            // The scene itself is in the list, so the callback never fires before its own loading
            // is done.
            if (_thirtPartyWaitingsItems.Count == 0)
            {
                _loadSceneCallback.SafeInvoke(CurrentView);
            }
        }

        private void UnloadCurrentScene(bool animated)
        {
            // The first load has no scene to hide.
            if (CurrentView == null)
            {
                return;
            }

            Disappear(animated);
        }
    }
}
