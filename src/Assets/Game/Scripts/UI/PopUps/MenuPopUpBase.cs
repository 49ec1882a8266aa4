/*
 * Drives a menu popup that moves between a clear view and one open side panel: shop, settings,
 * daily tasks or the social view. Toggle-button presses go through SetMenuState, which fills
 * ChangeStateQueue with steps in order: hide every panel that is not wanted, show the target, then
 * re-enable buttons after a delay. Each animated step passes RunNextChangeStateAction as its
 * completion, so the panels animate one after another. OnParametersChangedAction must run before
 * OnAppearedAction, because it loads GameSessionDataContainer, which the appear and disappear
 * handlers subscribe to. Ad and purchase events disable the shop button while they run, and
 * disappearing first closes any open panel, then locks the buttons and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.PrisaNor.Plugins;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using EvdeNex;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using DailyTasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI.PopUps
{
	public abstract class MenuPopUpBase : BasePopup
	{
		[SerializeField]
		protected UIShopButton _uiShopButton;

		[SerializeField]
		protected CToggleButton _settingsButton;

		[SerializeField]
		protected UIShop _uiShop;

		[SerializeField]
		protected UISettings _uiSettings;

		[SerializeField]
		protected CButton _shareButton;

		[SerializeField]
		protected CToggleButton _tasksButton;

		[SerializeField]
		protected CButton GameCenterButton;

		[SerializeField]
		protected GameCenterBehaviour GameCenterView;

		[SerializeField]
		protected CButton _characterSellectionButton;

		[SerializeField]
		protected CLabel _livesCountLabel;

		[SerializeField]
		protected UISharePanel _sharePanel;

		[SerializeField]
		protected Animator _functionalButtonAnimator;

		[SerializeField]
		protected UIFacebookPanel _facebookPanel;

		[SerializeField]
		private GameObject _moreGamesButton;

		/// <summary>
		/// Required popup parameter: OnParametersChangedAction asserts it is present, and it is
		/// forwarded to the character selection and share popups.
		/// </summary>
		protected GameSceneHandler GameSceneHandler;

		/// <summary>
		/// Pending transition steps, taken from the front by RunNextChangeStateAction. SetMenuState
		/// replaces the list instead of clearing it, so a step still running from an earlier
		/// transition advances the new list when it finishes.
		/// </summary>
		protected List<Action> ChangeStateQueue = new List<Action>();

		protected GameSessionDataContainer GameSessionDataContainer;

		/// <summary>
		/// Written only at the end of SetMenuState and by the delayed reset in
		/// StartingDisappearingAction.
		/// </summary>
		private MenuStates _menuState;

		/// <summary>
		/// Clear means no side panel is open. Each other value names the single panel that
		/// SetMenuState keeps shown.
		/// </summary>
		public enum MenuStates
		{
			Clear,
			Shop,
			Settings,
			Daily,
			GameCenter
		}

		protected override void Start()
		{
			base.Start();
			// Start runs once per component, so this listener is added once even though the popup
			// can appear many times.
			GameCenterButton.ButtonComponent.onClick.AddListener(OnGameCenterButtonClicked);
		}

		protected override void OnParametersChangedAction()
		{
			base.OnParametersChangedAction();
			_moreGamesButton.SetActive(true);
			// The out argument fills the GameSceneHandler field, which later clicks forward to
			// other popups.
			Assert.Test(TryGetParamByType<GameSceneHandler>(out GameSceneHandler), "Can't find parameter of type " + typeof(GameSceneHandler));
			GameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
			_livesCountLabel.Text = GameSessionDataContainer.LivesNumber.ToString();
			// These subscriptions are removed and added again in OnAppearedAction, so each ad
			// handler ends up subscribed once after the popup appears.
			ServicesLocator.AdsService.OnAdOpened += AdsServiceOnOnAdOpened;
			ServicesLocator.AdsService.OnAdClosed += AdsServiceOnOnAdClosed;
			ServicesLocator.AdsService.OnError += AdsServiceOnOnError;
			_uiShopButton.ActivateHeartAnimation();

			// The menu music volume is applied only when music is not muted.
			if (!ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsMusicMuted)
			{
				ServicesLocator.AudioService.SetCategoryVolume("GameMusic", ServicesLocator.GameStorageService.GameSettings.
					GetContainer<GameDataBalanceContainer>().MenuMusicVolume);
			}
			if (_facebookPanel != null)
			{
				_facebookPanel.SetAchivedScore(0);

				if (ServicesLocator.FacebookService.IsLoggedIn)
				{
					if (!_facebookPanel.gameObject.activeSelf)
					{
						_facebookPanel.gameObject.SetActive(true);
					}
				}
			}
		}

		public override void OnAppearedAction()
		{
			base.OnAppearedAction();
			// Paired with the removal in StartingDisappearingAction, and relies on the container
			// loaded in OnParametersChangedAction.
			GameSessionDataContainer.EventLivesCountUpdated += OnLivesUpdated;
			ServicesLocator.AdsService.OnAdOpened -= AdsServiceOnOnAdOpened;
			ServicesLocator.AdsService.OnAdClosed -= AdsServiceOnOnAdClosed;
			ServicesLocator.AdsService.OnError -= AdsServiceOnOnError;
			ServicesLocator.AdsService.OnAdOpened += AdsServiceOnOnAdOpened;
			ServicesLocator.AdsService.OnAdClosed += AdsServiceOnOnAdClosed;
			ServicesLocator.AdsService.OnError += AdsServiceOnOnError;
			ServicesLocator.IapStoreService.EventPurchaseComplited += OnPurchaseComplited;
			ServicesLocator.IapStoreService.EventPurchaseStarted += OnPurchaseStarted;
			// Removing each handler before adding it keeps repeated appearances from stacking
			// handlers.
			_uiShopButton.PressedEvent -= UiShopButtonOnPressedEvent;
			_settingsButton.PressedEvent -= SettingsButtonOnPressedEvent;
			_tasksButton.PressedEvent -= TasksButtonOnPressedEvent;
			_settingsButton.PressedEvent += SettingsButtonOnPressedEvent;
			_uiShopButton.PressedEvent += UiShopButtonOnPressedEvent;
			_tasksButton.PressedEvent += TasksButtonOnPressedEvent;
			IsSessionActive = true;
			// RunNextChangeStateAction is passed as the completion, so any queued steps continue
			// after this panel has animated in.
			_facebookPanel.SetShowing(true, RunNextChangeStateAction);
			_facebookPanel.IsOpened = true;
			SetStateAllButtons(true);

			ServicesLocator.AudioService.Stop("reverse_direction");
		}

		private void SettingsButtonOnPressedEvent(CToggleButton cToggleButton)
		{
			if (IsDisappearing)
			{
				return;
			}

			// A press that leaves the toggle pressed opens Settings, and a press that releases it
			// returns to Clear.
			SetMenuState(cToggleButton.IsPressed ? MenuStates.Settings : MenuStates.Clear, cToggleButton);
		}

		private void UiShopButtonOnPressedEvent(CToggleButton cToggleButton)
		{
			if (IsDisappearing)
			{
				return;
			}

			SetMenuState(cToggleButton.IsPressed ? MenuStates.Shop : MenuStates.Clear, cToggleButton);
		}

		private void TasksButtonOnPressedEvent(CToggleButton cToggleButton)
		{
			if (IsDisappearing)
			{
				return;
			}

			SetMenuState(cToggleButton.IsPressed ? MenuStates.Daily : MenuStates.Clear, cToggleButton);
		}

		public override void StartingDisappearingAction(bool isAnimated = true)
		{
			_uiShopButton.PressedEvent -= UiShopButtonOnPressedEvent;
			_settingsButton.PressedEvent -= SettingsButtonOnPressedEvent;
			_tasksButton.PressedEvent -= TasksButtonOnPressedEvent;
			_uiShopButton.DeactivateHeartAnimation();

			// With a panel open, a submit is simulated on its toggle button. The press handlers
			// are detached above, so this does not go through SetMenuState. After 0.4 s the state
			// is forced to Clear and this method runs again to take the closing path below.
			if (MenuState != MenuStates.Clear)
			{
				ClearCurrentState();
				SingletonGameObject<DelaysManager>.Instance.ScheduleAction(delegate
					{
						_menuState = MenuStates.Clear;
						StartingDisappearingAction(isAnimated);
					},
					0.4f);
				return;
			}
			// Locks every button and hides every panel directly, without the queue.
			_characterSellectionButton.SetInteractableWithLook(false);
			GameCenterButton.SetInteractableWithLook(false);
			_settingsButton.SetInteractableWithLook(false);
			_uiShopButton.SetInteractableWithLook(false);
			_shareButton.SetInteractableWithLook(false);
			_tasksButton.SetInteractableWithLook(false);
			_facebookPanel.SetShowing(false);
			_uiShop.SetShowing(false);
			_uiSettings.SetShowing(false);
			GameCenterView.SetShowing(false);
			GameCenterView.gameObject.SetActive(false);
			SetShowDaily(false);
			// Drops each service subscription made in OnParametersChangedAction and
			// OnAppearedAction.
			GameSessionDataContainer.EventLivesCountUpdated -= OnLivesUpdated;
			ServicesLocator.AdsService.OnAdOpened -= AdsServiceOnOnAdOpened;
			ServicesLocator.AdsService.OnAdClosed -= AdsServiceOnOnAdClosed;
			ServicesLocator.AdsService.OnError -= AdsServiceOnOnError;
			ServicesLocator.IapStoreService.EventPurchaseComplited -= OnPurchaseComplited;
			ServicesLocator.IapStoreService.EventPurchaseStarted -= OnPurchaseStarted;
			_functionalButtonAnimator.SetTrigger("play");
			base.StartingDisappearingAction(isAnimated);
		}

		public virtual void OnCharacterSelectionButtonsClicked()
		{
			NavigationController.OpenPopUp(PopupType.CharacterSelection, new List<UnityEngine.Object> { GameSceneHandler }, true);
		}

		private void OnGameCenterButtonClicked()
		{
			if (IsDisappearing)
			{
				return;
			}

			// Flagged players get the not-available popup instead of the social view.
			if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater)
			{
				DontAvaliableAction();
				return;
			}
			// Android and the editor toggle the in-menu view through SetMenuState, while iOS calls
			// the platform UI directly. Any other build target throws.
			switch (Config.BuildTarget)
			{
				case Config.BuildTargetType.Android:
				case Config.BuildTargetType.UnityEditor:
					GooglePlayButtonClicked();
					break;
				case Config.BuildTargetType.Ios:
					IosGameCenterButtonClicked();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void IosGameCenterButtonClicked()
		{
			Debug.Log("MenuPopUpBase.IosGameCenterButtonClicked: IsAuthenticated=" + ServicesLocator.SocialService.IsAuthenticated);
			// When already authenticated, the achievements UI opens. Otherwise the other buttons
			// are locked while authentication runs, and OnSocialDataLoaded unlocks them and shows
			// the leaderboard or an error popup.
			if (ServicesLocator.SocialService.IsAuthenticated)
			{
				ServicesLocator.SocialService.ShowAchievementsUi();
			}
			else
			{
				OnGameCenterConnectionStartedAction();
				ServicesLocator.SocialService.Authenticate(true, OnSocialDataLoaded);
			}
		}

		private void GooglePlayButtonClicked()
		{
			// A second press while the view is open returns the menu to Clear.
			if (GameCenterView.IsOpened)
			{
				SetMenuState(MenuStates.Clear, GameCenterButton);
			}
			else
			{
				// Removing before adding keeps one subscription per handler across repeated opens.
				GameCenterView.OnConnectionStartedEvent -= OnGameCenterConnectionStartedAction;
				GameCenterView.OnConnectionCompletedEvent -= OnGameCenterConnectionEndedAction;
				GameCenterView.OnConnectionStartedEvent += OnGameCenterConnectionStartedAction;
				GameCenterView.OnConnectionCompletedEvent += OnGameCenterConnectionEndedAction;
				SetMenuState(MenuStates.GameCenter, GameCenterButton);
			}
		}

		public virtual void OnFacebookLoginButtonsClicked(bool onGui = false)
		{
			Debug.Log("MenuPopUpBase.OnFacebookLoginButtonsClicked");
			// When logged out, a login starts only if CanLogin is true. When logged in, the same
			// press logs out.
			if (!ServicesLocator.FacebookService.IsLoggedIn)
			{
				if (ServicesLocator.FacebookService.CanLogin)
				{
					ServicesLocator.FacebookService.Login();
				}
			}
			else
			{
				ServicesLocator.FacebookService.Logout();
			}
		}

		public virtual void OnFacebookRequestPublicButtonsClicked(bool onGui = false)
		{
			ServicesLocator.FacebookService.LoginForPublish();
		}

		public virtual void OnFacebookScoresClicked()
		{
			if (IsDisappearing)
			{
				return;
			}

			NavigationController.OpenPopUp(PopupType.Scoreboard, null, true);
		}

		public virtual void OnShareButtonClicked()
		{
			if (IsDisappearing)
			{
				return;
			}

			// The connectivity check comes before the cheater check, so an offline player sees the
			// connection error first.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				NavigationController.OpenOneButtonSimplePopUp(LocalizedText.InternetConnectionErrorId,
					() => NavigationController.CloseCurrentPopUp(), true);
				return;
			}

			if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater)
			{
				DontAvaliableAction();
				return;
			}
			NavigationController.OpenPopUp(PopupType.ShareScreen, new List<UnityEngine.Object> { GameSceneHandler }, true);
		}

		protected void Close()
		{
			// After the popup closes, OnCloseBeforeInfinitGameAction loads the InfinitGame scene.
			IsSessionActive = false;
			_sharePanel.Hide();
			NavigationController.CloseCurrentPopUp(true, OnCloseBeforeInfinitGameAction);
		}

		protected virtual void OnGameCenterConnectionStartedAction()
		{
			// Passing GameCenterButton as the exception makes it non-interactable and leaves it
			// out of the state changes, so it stays locked while the connection runs.
			SetStateAllButtons(false, GameCenterButton);
		}

		protected virtual void OnGameCenterConnectionEndedAction()
		{
			SetStateAllButtons(true);
		}

		protected virtual void OnCloseBeforeInfinitGameAction(BaseUIElement popUp)
		{
			// One-shot subscription, because OnGameSceneLoaded removes itself first.
			NavigationController.EventSceneLoaded += OnGameSceneLoaded;
			NavigationController.LoadScene(SceneType.InfinitGame);
		}

		protected virtual void OnLivesUpdated(int lives)
		{
			_livesCountLabel.Text = lives.ToString();
		}

		protected virtual void AdsServiceOnOnAdOpened()
		{
			_uiShopButton.SetState(UIStates.Disable);
		}

		protected virtual void AdsServiceOnOnAdClosed()
		{
			_uiShopButton.SetState(UIStates.Enable);
		}

		private void AdsServiceOnOnError()
		{
			// An ad error is handled like an ad close, so the shop button is enabled again.
			AdsServiceOnOnAdClosed();
		}

		protected virtual void OnSocialDataLoaded()
		{
			SetStateAllButtons(true);
			if (ServicesLocator.SocialService.IsAuthenticated)
			{
				ServicesLocator.SocialService.ShowLeaderboardUi();
			}
			else
			{
				NavigationController.OpenOneButtonSimplePopUp(LocalizedText.SocialServiceConnectErrorId,
					() => NavigationController.CloseCurrentPopUp(), true);
			}
		}

		protected void OnGameSceneLoaded(BaseScene sceneHandler)
		{
			NavigationController.EventSceneLoaded -= OnGameSceneLoaded;
			// Scenes other than the game scene are ignored. The HUD is shown except on test
			// levels.
			var gameSceneHandler = sceneHandler as GameSceneHandler;
			if (gameSceneHandler == null)
			{
				return;
			}
			if (!gameSceneHandler.GameFieldHandler.LevelPathHandler.IsTestLevel)
			{
				gameSceneHandler.HudCanvas.gameObject.SetActive(true);
			}
		}

		protected virtual void OnPurchaseStarted(IapInfo iapInfo)
		{
			_uiShopButton.SetState(UIStates.Disable);
		}

		protected virtual void OnPurchaseComplited(StoreIapInfo iapInfo, PurchaseResultType result)
		{
			_uiShopButton.SetState(UIStates.Enable);
		}

		protected virtual void OnShareComplited(ShareResultType result, ShateActivityType activityType)
		{
			// One-shot handler that unsubscribes itself first. Only a successful share through an
			// activity other than Other hides the share panel.
			ServicesLocator.GeneralShareService.EventShareComplited -= OnShareComplited;
			switch (result)
			{
				case ShareResultType.Successfull:
					if (activityType != ShateActivityType.Other)
					{
						_sharePanel.Hide();
					}
					break;
			}
		}

		private void DontAvaliableAction()
		{
			if (IsDisappearing)
			{
				return;
			}

			NavigationController.OpenOneButtonSimplePopUp(LocalizedText.NotAvailableId, () => NavigationController.CloseCurrentPopUp(), true);
		}

		protected bool IsSessionActive { get; set; }

		/// <summary>
		/// Takes the head of the queue and invokes it. Steps that animate pass this method back as
		/// their completion, which keeps the chain going. An empty queue ends the chain.
		/// </summary>
		protected void RunNextChangeStateAction()
		{
			if (ChangeStateQueue.Count <= 0)
			{
				return;
			}
			var nextAction = ChangeStateQueue.First();
			ChangeStateQueue.RemoveAt(0);
			nextAction.Invoke();
		}

		/// <summary>
		/// The exception button is always made non-interactable, whatever interactable is, and is
		/// skipped below so it keeps that look. SetMenuState uses this to lock the pressed toggle
		/// until its delayed step re-enables it.
		/// </summary>
		protected virtual void SetStateAllButtons(bool interactable, CButton except = null)
		{
			if (except != null)
			{
				except.SetInteractableWithLook(false);
			}
			UIStates stat = interactable ? UIStates.Enable : UIStates.Disable;
			if (except != _characterSellectionButton)
			{
				_characterSellectionButton.SetState(stat);
			}

			if (except != GameCenterButton)
			{
				GameCenterButton.SetState(stat);
			}

			if (except != _settingsButton)
			{
				_settingsButton.SetState(stat);
			}

			// The shop button also starts or stops its heart animation alongside the state change.
			if (except != _uiShopButton)
			{
				if (interactable)
				{
					_uiShopButton.SetState(UIStates.Enable);
					_uiShopButton.ActivateHeartAnimation();
				}
				else
				{
					_uiShopButton.DeactivateHeartAnimation();
					_uiShopButton.SetState(UIStates.Disable);
				}
			}

			if (except != _shareButton)
			{
				_shareButton.SetState(stat);
			}

			if (except != _tasksButton)
			{
				_tasksButton.SetState(stat);
			}
		}

		public MenuStates MenuState
		{
			get
			{
				return _menuState;
			}
			// The setter passes no source button, so every button is disabled during the
			// transition.
			protected set
			{
				SetMenuState(value);
			}
		}

		/// <summary>
		/// Closes the open panel by simulating a submit on its toggle button, so the close goes
		/// through the button's own press path. In Clear nothing happens.
		/// </summary>
		public void ClearCurrentState()
		{
			switch (MenuState)
			{
				case MenuStates.Shop:
					ExecuteEvents.Execute(_uiShopButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
					break;
				case MenuStates.Settings:
					ExecuteEvents.Execute(_settingsButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
					break;
				case MenuStates.Daily:
					ExecuteEvents.Execute(_tasksButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
					break;
				case MenuStates.GameCenter:
					ExecuteEvents.Execute(GameCenterButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
					break;
			}
		}

		private void SetMenuState(MenuStates value, CButton fromButton = null)
		{
			// Repeating the current state does nothing, and no queue is built.
			if (_menuState == value)
			{
				return;
			}

			SetStateAllButtons(false, fromButton);

			// Example, Clear to Shop: the queue gets hide Facebook, hide Settings, hide Daily,
			// hide GameCenter, show Shop, then the delayed enable of the shop button, six steps in
			// all. Going back to Clear also gives six: four hides, show Facebook, and the delayed
			// enable of all buttons.
			ChangeStateQueue = new List<Action>();

			// The Facebook panel is hidden for any panel state and shown again only on return to
			// Clear.
			if (value != MenuStates.Clear)
			{
				ChangeStateQueue.Add(() => _facebookPanel.SetShowing(false, RunNextChangeStateAction));
			}

			if (value != MenuStates.Shop)
			{
				ChangeStateQueue.Add(() => _uiShop.SetShowing(false, RunNextChangeStateAction));
			}

			if (value != MenuStates.Settings)
			{
				ChangeStateQueue.Add(() => _uiSettings.SetShowing(false, RunNextChangeStateAction));
			}

			if (value != MenuStates.Daily)
			{
				ChangeStateQueue.Add(() => SetShowDaily(false));
			}

			if (value != MenuStates.GameCenter)
			{
				ChangeStateQueue.Add(() => GameCenterView.SetShowing(false, RunNextChangeStateAction));
			}

			switch (value)
			{
				case MenuStates.Clear:
					// Only the return to Clear enables every button, 0.4 s after the Facebook
					// panel has shown.
					ChangeStateQueue.Add(() => _facebookPanel.SetShowing(true, RunNextChangeStateAction));
					ChangeStateQueue.Add(() => SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
					{
						SetStateAllButtons(true);
						RunNextChangeStateAction();
					}, 0.4f));
					break;
				case MenuStates.Shop:
					ChangeStateQueue.Add(() => _uiShop.SetShowing(true, RunNextChangeStateAction));
					// 0.4 s after the shop has shown, only the shop button is enabled, so its
					// toggle can close the panel while the other buttons stay locked.
					ChangeStateQueue.Add(() => SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
					{
						_uiShopButton.SetState(UIStates.Enable);
						RunNextChangeStateAction();
					}, 0.4f));
					break;
				case MenuStates.Settings:
					ChangeStateQueue.Add(() => _uiSettings.SetShowing(true, RunNextChangeStateAction));
					ChangeStateQueue.Add(() => SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
					{
						_settingsButton.SetState(UIStates.Enable);
						RunNextChangeStateAction();
					}, 0.4f));
					break;
				case MenuStates.Daily:
					ChangeStateQueue.Add(() => SetShowDaily(true));
					ChangeStateQueue.Add(() => SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
					{
						_tasksButton.SetState(UIStates.Enable);
						RunNextChangeStateAction();
					}, 0.4f));
					break;
				case MenuStates.GameCenter:
					ChangeStateQueue.Add(() => GameCenterView.SetShowing(true, RunNextChangeStateAction));
					ChangeStateQueue.Add(() => SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
					{
						GameCenterButton.SetState(UIStates.Enable);
						RunNextChangeStateAction();
					}, 0.4f));
					break;
				default:
					throw new ArgumentOutOfRangeException("value", value, null);
			}

			// The state is recorded as soon as the chain starts, not when it ends, so a press
			// during the transition is compared against the new state.
			RunNextChangeStateAction();
			_menuState = value;
		}

		private void SetShowDaily(bool show)
		{
			// When the view is already in the requested state no callback would arrive, so the
			// chain advances here directly.
			if (DailyTasksManager.Instance.IsOpenedAllTasks == show)
			{
				RunNextChangeStateAction();
				return;
			}
			if (show)
			{
				DailyTasksManager.Instance.ShowView(RunNextChangeStateAction);
			}
			else
			{
				DailyTasksManager.Instance.CloseView(RunNextChangeStateAction);
			}
		}
	}
}
