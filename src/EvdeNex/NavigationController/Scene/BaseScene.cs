/*
 * Root element of a loaded scene that ties input to its life cycle: the EventSystem is enabled
 * only after the scene has fully appeared and disabled as soon as disappearing starts. The canvas
 * and EventSystem are found in children on first use and cached.
 */
using System;
using EvdeNex.CUIElements;
using UnityEngine.EventSystems;
using UnityEngine;

namespace EvdeNex.NavigationController.Scene
{
    [Serializable]
    public abstract class BaseScene : BaseControlledUIElement
    {
        [SerializeField] private SceneType _sceneType;
        protected CCanvas _canvas;
        protected EventSystem _eventSystemScript;
        private Camera _camera;

        protected BaseScene() {}

        public override void OnAppearedAction()
        {
            base.OnAppearedAction();
            IsEventSystemEnabled = true;
        }

        public override void StartingDisappearingAction(bool animated = true)
        {
            // Disabled before the base call so no input reaches the scene while it animates out.
            IsEventSystemEnabled = false;
            base.StartingDisappearingAction(animated);
        }

        public bool IsEventSystemEnabled
        {
            get { return EventSystem.enabled; }
            set { EventSystem.enabled = value; }
        }

        public SceneType SceneType
        {
            get { return _sceneType; }
        }

        public CCanvas Canvas
        {
            get { return _canvas ?? (_canvas = GetComponentInChildren<CCanvas>()); }
        }

        public EventSystem EventSystem
        {
            get { return _eventSystemScript ?? (_eventSystemScript = GetComponentInChildren<EventSystem>()); }
        }
    }
}
