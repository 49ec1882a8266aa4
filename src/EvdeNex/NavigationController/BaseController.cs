/*
 * Drives one current view of type T through appearing and disappearing and relays completion as
 * typed events. Appear activates the view first; after disappearing the view is deactivated and
 * CurrentView is set to null, so a subclass must assign a new view before the next Appear.
 */
using System;
using Assets.Plugins.ValdariaUtils;
using UnityEngine;

namespace EvdeNex.NavigationController
{
    public abstract class BaseController<T> where T : BaseUIElement
    {
        public event Action<T> EventUIElementAppeared;
        public event Action<T> EventUIElementDisappeared;

        protected BaseController() {}

        public void Appear(bool isAnimated = true)
        {
            Assert.Test(CurrentView != null, "Can't find view object. You must assing view before appearing.");
            // An already active view is left as is, and no appeared event is raised for this call.
            if (CurrentView.IsElementActive)
            {
                return;
            }

            CurrentView.IsElementActive = true;
            CurrentView.EventAppeared += OnViewAppeared;
            CurrentView.StartingAppearingAction(isAnimated);
        }

        private void OnViewAppeared(BaseUIElement uiElement)
        {
            CurrentView.EventAppeared -= OnViewAppeared;
            EventUIElementAppeared.SafeInvoke(CurrentView);
        }

        public void Disappear(bool isAnimated = true)
        {
            Assert.Test(CurrentView != null, "Can't find view object. You must assing view before disappearing.");
            if (!CurrentView.IsElementActive)
            {
                return;
            }

           CurrentView.EventDisappeared += OnViewDisappeared;
           CurrentView.StartingDisappearingAction(isAnimated);
        }

        /// <summary>
        /// CurrentView is cleared last so event handlers still see the view that disappeared.
        /// </summary>
        protected virtual void OnViewDisappeared(BaseUIElement uiElement)
        {
            CurrentView.EventDisappeared -= OnViewDisappeared;

            CurrentView.IsElementActive = false;
            EventUIElementDisappeared.SafeInvoke(CurrentView);
            CurrentView = null;
        }

        public T CurrentView { get; protected set; }
    }
}
