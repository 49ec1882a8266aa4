/*
 * Manages the popups, one instance per PopupType, created at construction from every prefab in a
 * Resources folder, initialised, deactivated and kept under a root that survives scene loads. At
 * most one popup is current: opening hides the current one first, optionally pushing it onto a
 * navigation stack, then shows the requested one, and closing can reopen the most recently saved
 * popup with its parameters. Hiding completes asynchronously through the OnViewDisappeared
 * override, so the pending callback and save flag are kept in fields, one hide at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.ValdariaUtils;
using EvdeNex.CUIElements;
using SmartLocalization;
using UnityEngine;

namespace EvdeNex.NavigationController.Popup
{
    public class PopupController : BaseController<BasePopup>
    {
        private const string DefaultPopupsFolder = "Prefabs/PopUps/";
        private const string RootPopUpObjectName = "PopUps";

        private Stack<BasePopup> _navigationStack;
        private Dictionary<PopupType, BasePopup> _popUpHash;

        private bool _isNeedSaveCurrentInStack;
        private Action<BasePopup> _hidCallback;

        #region constractors

        public PopupController()
        {
            _navigationStack = new Stack<BasePopup>();
            _popUpHash = new Dictionary<PopupType, BasePopup>();
            InstantiatePopUpObjects();
        }
        #endregion

        public void OpenWithClosingCurrentIfActive(PopupType popUpType, List<UnityEngine.Object> paramsObjects, bool isNeedSaveCurrent, bool isAnimated)
        {
            if (CurrentView != null)
            {
                HideCurrentPopUpIfActive(isNeedSaveCurrent, isAnimated, closedPopUp =>
                {
                    // By now the base handler has set CurrentView to null, so this second call
                    // goes straight to Open.
                    OpenWithClosingCurrentIfActive(popUpType, paramsObjects, isNeedSaveCurrent, isAnimated);
                });
            }
            else
            {
                Open(popUpType, paramsObjects, isAnimated);
            }
        }

        public void OpenOneButtonSimplePopUp(string text, Action buttonAction, bool isNeedSaveCurrent, bool isAnimated, Action<BasePopup> openedCallback)
        {
            HideCurrentPopUpIfActive(isNeedSaveCurrent, isAnimated, popUP =>
            {
                CurrentView = GetPopUpFromHashByType(PopupType.OneButtonSimple);
                var popup = CurrentView as OneButtonSimplePopUp;
                popup.Init(text, buttonAction);
                // Declared before assignment so the handler can detach itself after its first call
                // and ignore later popups.
                Action<BasePopup> appeared = null;
                appeared = view => { EventUIElementAppeared -= appeared; openedCallback.SafeInvoke(view); };
                EventUIElementAppeared += appeared;
                Appear(isAnimated);
            });
        }

        public void OpenTwoButtonSimplePopUp(string text, Action cancelButtonAction, Action confirmButtonAction, bool isNeedSaveCurrent, bool isAnimated, Action<BasePopup> openedCallback)
        {
            HideCurrentPopUpIfActive(isNeedSaveCurrent, isAnimated, popUP =>
            {
                CurrentView = GetPopUpFromHashByType(PopupType.TwoButtonSimple);
                var popup = CurrentView as TwoButtonSimplePopUp;
                popup.Init(text, cancelButtonAction, confirmButtonAction);
                Action<BasePopup> appeared = null;
                appeared = view => { EventUIElementAppeared -= appeared; openedCallback.SafeInvoke(view); };
                EventUIElementAppeared += appeared;
                Appear(isAnimated);
            });
        }

        public void CloseCurrentPopUp(bool animated = true, Action<BasePopup> callback = null, bool isRevertSavedPopup = true)
        {
            Assert.Test(CurrentView != null, "Can't find opened popup view! You try to close popup which havn't been opened!");
            // The closing popup returns to its previous UI state before it starts hiding.
            CurrentView.SetPrevState();

            Action<BasePopup> clousingCallback = closedPopUp =>
            {
                if (isRevertSavedPopup)
                {
                    // Restores the most recently saved popup with the parameters it had; callback
                    // then runs without waiting for that popup to appear.
                    if (!IsNavigationStackEmpty)
                    {
                        BasePopup popUp = _navigationStack.Pop();
                        Open(popUp.PopupType, popUp.AdditionalParams, animated);
                    }
                }
                else
                {
                    // Not restoring also discards every saved popup.
                    _navigationStack.Clear();
                }
                callback.SafeInvoke(closedPopUp);
            };

            // false: the closing popup is never saved on the stack.
            HideCurrentPopUpIfActive(false, animated, clousingCallback);
        }

        private void Open(PopupType popUpType, List<UnityEngine.Object> paramsObjects, bool isAnimated)
        {
            // Callers ensure no popup is current; the cached instance is reused and only its
            // parameters change.
            CurrentView = GetPopUpFromHashByType(popUpType);
            CurrentView.SetAdditionalParams(paramsObjects);
            Appear(isAnimated);
        }

        public void CloseAll()
        {
            // The stack is emptied first, so the close below has nothing to restore.
            _navigationStack.Clear();
            if (CurrentView != null)
            {
                CloseCurrentPopUp(false, null, true);
            }
        }   

        public void EraseCache()
        {
            // Afterwards every lookup by type fails its assertion; the root object is left in
            // place.
            foreach (var popup in _popUpHash.Values)
            {
                UnityEngine.Object.Destroy(popup.gameObject);
            }

            _popUpHash.Clear();
        }

        private void InstantiatePopUpObjects()
        {
            // Every asset in this folder must be a prefab with a BasePopup on its root, since the
            // cast and GetComponent results are used unchecked.
            var popUpPrefabs = Resources.LoadAll(DefaultPopupsFolder);
            var popUpRootObject = CreateRootPopUpObject();

            foreach (var prefab in popUpPrefabs)
            {
                var popup = InstantinatePopUp(prefab as GameObject);

                popup.gameObject.transform.SetParent(popUpRootObject.transform);
                // Two prefabs with the same PopupType fail this assertion.
                Assert.Test(!_popUpHash.ContainsKey(popup.PopupType), string.Format("PopUp up with type {0} already contains", popup.PopupType));

                _popUpHash.Add(popup.PopupType, popup);
            }
        }

        private GameObject CreateRootPopUpObject()
        {
            GameObject popUpRootObject = GameObject.Instantiate(new GameObject(RootPopUpObjectName)); 
            // Keeps the root, and with it all popups, across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(popUpRootObject); 
            return popUpRootObject;
        }

        private void HideCurrentPopUpIfActive(bool isNeedSaveCurrentInStack = false, bool isAnimated = true, Action<BasePopup> hidCallback = null)
        {
            // With nothing to hide, the callback runs at once with null.
            if (CurrentView == null)
            {
                hidCallback.SafeInvoke(null);
                return;
            }
 
            // Stored for OnViewDisappeared; a second hide before the first finishes replaces them.
            _hidCallback = hidCallback;
            _isNeedSaveCurrentInStack = isNeedSaveCurrentInStack;
            Disappear(isAnimated);
        }

        protected override void OnViewDisappeared(BaseUIElement uiElement)
        {
            // The base handler first deactivates the popup and clears CurrentView, so the callback
            // can open another popup.
            base.OnViewDisappeared(uiElement);

            BasePopup popUp = uiElement as BasePopup;
            Assert.Test(popUp != null, "Must be dissapiared popup!");

            if (_isNeedSaveCurrentInStack)
            {
                _navigationStack.Push(popUp);
            }

            _hidCallback.SafeInvoke(popUp);
        }

        private BasePopup InstantinatePopUp(GameObject popUpPrefab)
        {
            GameObject instancedPrefab = GameObject.Instantiate(popUpPrefab);
            BasePopup popup = instancedPrefab.GetComponent<BasePopup>();
            // Starts inactive so the first Appear, which returns early on an active view, goes
            // ahead.
            popup.IsElementActive = false;
            popup.Init();

            return popup;
        }

        private BasePopup GetPopUpFromHashByType(PopupType popUpType)
        {
            BasePopup popUp;
            // The lookup is the asserted expression itself and fills popUp.
            Assert.Test(_popUpHash.TryGetValue(popUpType, out popUp), string.Format("Can't find prefab for {0} popUp type ", popUpType));
            return popUp;
        }

        public bool IsNavigationStackEmpty
        {
            get { return !_navigationStack.Any(); }
        }
    }
}
