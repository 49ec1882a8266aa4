/*
 * A panel that holds two social buttons and re-raises their connection started and completed
 * events as its own. It opens and closes through the Animator's "IsActive" bool, and it reports
 * the current animation phase from the state name on the base layer.
 */
using System;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.UI.PopUps;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI
{
    public class GameCenterBehaviour : AnimatedUiElement
    {
        [SerializeField]
        public GameCenterButtonBehaviour ButtonLeft;

        [SerializeField]
        public GameCenterButtonBehaviour ButtonRight;

        [SerializeField]
        public Animator Animator;

        public event Action OnConnectionStartedEvent;

        public event Action OnConnectionCompletedEvent;

        public void Awake()
        {
            // Either button may be left unassigned. The null check stops Awake from throwing, and
            // that button's events are then simply not forwarded.
            if (ButtonLeft != null)
            {
                // The lambdas read the panel's event when they are raised, so handlers added to
                // the panel after Awake are still reached.
                ButtonLeft.OnConnectionStartedEvent += () => OnConnectionStartedEvent.SafeInvoke();
                ButtonLeft.OnConnectionCompletedEvent += () => OnConnectionCompletedEvent.SafeInvoke();
            }

            if (ButtonRight != null)
            {
                ButtonRight.OnConnectionStartedEvent += () => OnConnectionStartedEvent.SafeInvoke();
                ButtonRight.OnConnectionCompletedEvent += () => OnConnectionCompletedEvent.SafeInvoke();
            }
        }

        protected override void PlayOpenAnimation()
        {
            Animator.SetBool("IsActive", true);
        }

        protected override void PlayCloseAnimation()
        {
            Animator.SetBool("IsActive", false);
        }

        protected override bool IsClosingAnimation()
        {
            return Animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupClose");
        }

        protected override bool IsOpeningAnimation()
        {
            // The idle state also counts as opening, so a fully opened panel returns true here.
            return Animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupIdle") ||
                   Animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupAppear");
        }

        public override void Show(Action onOpenedCallback = null)
        {
            if (!gameObject.activeSelf)
            {
                // The object is activated before the base Show, so its Animator can play the open
                // animation.
                gameObject.SetActive(true);
            }
            base.Show(onOpenedCallback);
        }
    }
}
