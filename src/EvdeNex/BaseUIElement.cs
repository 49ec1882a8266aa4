/*
 * Gives every UI element a tree of child elements, a UI state, optional appear and disappear
 * animations and an asynchronous loading step. Init builds the tree top-down, then sets default
 * states and binds animations. Appearing and disappearing start on every child and on this
 * element, count completions down from the number of children plus one, and fire this element's
 * own event only when all have finished, so a parent waits for its whole subtree. State changes
 * spread down the tree as well, while loading runs as a coroutine that ends by raising
 * EventLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Plugins.ValdariaUtils;
using EvdeNex.NavigationController.WaitingManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvdeNex
{
    public abstract class BaseUIElement : UIBehaviour, IWaitingItem, IUICompositionItem, IUILifeCycle, IUIState
    {
        #region fields

        [SerializeField] private UIStates _defaultState;
        [SerializeField] private UIAnimationBase _appearAnimation;
        [SerializeField] private UIAnimationBase _disappearAnimation;

        /// <summary>
        /// State that SetPrevState returns to; SetState overwrites it only when the state actually
        /// changes.
        /// </summary>
        private UIStates _prevState;

        /// <summary>
        /// Completions still pending for the current appear or disappear run;
        /// _childrenAnimationsComplitedAction runs when it reaches zero.
        /// </summary>
        private int _waitPlayingAnimationsCount;
        private Action _childrenAnimationsComplitedAction;

        protected List<BaseUIElement> _children = new List<BaseUIElement>();
        private bool _isActive;
        #endregion

        #region events

        public event Action<BaseUIElement> EventAppeared;
        public event Action<BaseUIElement> EventDisappeared;
        public event Action<IWaitingItem> EventLoaded;
        #endregion

        #region constructors

        protected BaseUIElement() { }
        #endregion

        #region initialization

        public virtual void Init()
        {
            // Only the nearest elements below this one; GetComponentsInChildren also returns this
            // element itself and deeper elements, which their own parents init.
            _children = GetAllChildren();

            // Each child builds its own subtree in turn, so the whole hierarchy exists before this
            // element's SetDefaultState spreads down it.
            _children.ForEach(child => child.Init());
            SetDefaultState();
            InitAnimations();
        }

        public virtual void Deinit()
        {
            // Children are deinitialised before the list is cleared, so a later Init can rebuild
            // it.
            _children.ForEach(child => child.Deinit());
            _children.Clear();
        } 
        #endregion

        #region actions

        public virtual void StartingAppearingAction(bool isAnimated = true)
        {
            // The counter and completion action are set before any child starts, because a child
            // with no animation finishes synchronously inside the loop below. Example: two
            // children give 3; each child's EventAppeared and this element's own animation end
            // take one off, and at 0 OnAppearedAction runs.
            _waitPlayingAnimationsCount = Children.Count + 1;
            _childrenAnimationsComplitedAction = OnAppearedAction;

            _children.ForEach(child =>
            {
                child.EventAppeared += OnAnimationEndedAction;
                child.StartingAppearingAction(isAnimated);
            });

            PlayAnimation(_appearAnimation, isAnimated);
        }

        public virtual void StartingDisappearingAction(bool isAnimated = true)
        {
            // Stays true until OnDisappearedAction clears it.
            IsDisappearing = true;
            _waitPlayingAnimationsCount = Children.Count + 1;
            _childrenAnimationsComplitedAction = OnDisappearedAction;

            _children.ForEach(child =>
            {
                child.EventDisappeared += OnAnimationEndedAction;
                child.StartingDisappearingAction(isAnimated);
            });

            PlayAnimation(_disappearAnimation, isAnimated);
        }

        private void PlayAnimation(IUIAnimation animation, bool isAnimated)
        {
            // With no animation, or when isAnimated is false, completion is counted at once so the
            // countdown still reaches zero.
            if (isAnimated && animation != null)
            {
                animation.Reset(this);
                animation.Play(this, OnAnimationEndedAction);
            }
            else
            {
                OnAnimationEndedAction(this);
            }
        }

        private void OnAnimationEndedAction(BaseUIElement uiElement)
        {
            // Handlers are removed after one call, so a child that raises its event again does not
            // count twice; for this element itself the removals do nothing, since it never
            // subscribes to itself.
            uiElement.EventAppeared -= OnAnimationEndedAction;
            uiElement.EventDisappeared -= OnAnimationEndedAction;
            _waitPlayingAnimationsCount--;

            if (_waitPlayingAnimationsCount == 0)
            {
                _childrenAnimationsComplitedAction.SafeInvoke();
            }
        }

        /// <summary>
        /// Raises this element's event first, then repeats OnAppearedAction down the tree.
        /// </summary>
        public virtual void OnAppearedAction()
        { 
            EventAppeared.SafeInvoke(this);
            _children.ForEach(child => child.OnAppearedAction());
        }

        /// <summary>
        /// Reverse order to appearing: children finish first, then the flag clears and this
        /// element's event fires.
        /// </summary>
        public virtual void OnDisappearedAction()
        {
            _children.ForEach(child => child.OnDisappearedAction()); 
            IsDisappearing = false;
            EventDisappeared.SafeInvoke(this);
        }
        #endregion

        #region composition

        private List<BaseUIElement> GetAllChildren()
        {
            // The filter's GetComponentInParent starts at the candidate's parent and includes it,
            // so a candidate matches only when no other element sits between it and this one.
            return GetComponentsInChildren<BaseUIElement>() != null ? new List<BaseUIElement>(GetComponentsInChildren<BaseUIElement>()).FindAll(child => child.gameObject != gameObject && child.transform.parent.GetComponentInParent<BaseUIElement>() == this) : new List<BaseUIElement>();
        }

        private List<BaseUIElement> FindChildrenByQuery(Func<BaseUIElement, bool> query)
        {
            List<BaseUIElement> children = new List<BaseUIElement>();
            // Pre-order depth-first walk over Children: this element is tested first, then each
            // subtree in list order.
            if (query(this))
            {
                children.Add(this);
            }

            foreach (BaseUIElement child in Children)
            {
                children.AddRange(child.FindChildrenByQuery(query));
            }
            return children;
        }

        public virtual List<BaseUIElement> GetAllChildren(params Type[] ofType)
        {
            List<Type> listTypes = new List<Type>(ofType);
            // GetType compares exact runtime types, so subclasses of a listed type do not match,
            // this element itself can match, and an empty type list gives an empty result.
            return FindChildrenByQuery(c => listTypes.Contains(c.GetType()));
        }
        #endregion

        #region wainting item

        public void StartLoading()
        {
            // IsLoaded stays false from here until CoreLoading's coroutine completes and
            // EventLoaded fires.
            IsLoaded = false;
            StartCoroutine(WaitingItemLoader());
        }

        public bool IsLoaded{ get; set; }

        private IEnumerator WaitingItemLoader()
        {
            yield return StartCoroutine(CoreLoading());
            IsLoaded = true;
            EventLoaded.SafeInvoke(this);
        }

        /// <summary>
        /// Override point for asynchronous work; the default finishes immediately.
        /// </summary>
        protected virtual IEnumerator CoreLoading() 
        {
            yield break;
        }
        #endregion

        #region UI state

        protected virtual void OnUIStateSettedAction(UIStates state) {}

        public void SetState(UIStates state)
        {
            // The previous state changes only on a real change: going from A to B stores A, and
            // setting B again keeps A.
            _prevState = CurrentState != state ? CurrentState : _prevState;

            // Children take the new state before this element's CurrentState and hook are updated.
            _children.ForEach(child => child.SetState(state));
            CurrentState = state;
            OnUIStateSettedAction(state);
        }

        public void SetDefaultState()
        {
            // Unlike SetState, stores the current state unconditionally and runs the hook before
            // the children are updated.
            _prevState = CurrentState;

            OnUIStateSettedAction(_defaultState);
            _children.ForEach(child => child.SetDefaultState());
            CurrentState = _defaultState;
        }

        public void SetPrevState()
        {
            // Swaps current and previous, so two calls in a row return to the starting state;
            // every child swaps its own pair.
            var tempState = _prevState;
            _prevState = CurrentState;

            OnUIStateSettedAction(tempState);
            _children.ForEach(child => child.SetPrevState()); 
            CurrentState = tempState; 
        }
        #endregion

        #region animations

        private void InitAnimations()
        {
            if (_appearAnimation != null)
            {
                // Animations are bound to this element once, during Init.
                _appearAnimation.Init(this);
            }

            if (_disappearAnimation != null)
            {
                _disappearAnimation.Init(this);
            }
        }
        #endregion
        #region properties

        public UIStates CurrentState { get; private set; }

        public List<BaseUIElement> Children { get { return _children; } }

        /// <summary>
        /// The getter returns the last value set here, not the GameObject's actual active flag.
        /// </summary>
        public bool IsElementActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                gameObject.SetActive(_isActive);
            }
        }

        public bool IsDisappearing { get; set; }
        #endregion 
    }
}
