/*
 * Pause popup over a running game scene: on appear it sets the animator's IsPaused flag and shows
 * the settings and daily-tasks views. Home and Play both go through Close, which clears IsPaused
 * and hides those views. Update then polls the animator until it reaches UPButtonsClose, closes
 * the popup and runs the chosen follow-up. Home finishes the level and opens the main menu, while
 * Play shows the HUD and unpauses after a countdown.
 */
using System;
using System.Collections.Generic;
using Assets.Game.Scripts.Scenes;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using DailyTasks;
using UnityEngine;

namespace Assets.Game.Scripts.UI.PopUps
{
	public class PausePopUp : BasePopup
	{
		[SerializeField]
		private Animator _settingsButtonAnimator;

		[SerializeField]
		private UISettings _settings;

		[SerializeField]
		public CButton ResumeButton;

		/// <summary>
		/// Length of the HUD countdown in seconds before play resumes, 3 by default.
		/// </summary>
		[SerializeField]
		private float _unpauseTime = 3f;

		/// <summary>
		/// Set by Close and cleared once the close state is reached. While it is set, Home and Play
		/// presses are ignored.
		/// </summary>
		private bool _isCloseAnimationStarted;

		private GameSceneHandler _gameSceneHandler;

		private Action _onClosedButtonsAction;

		public override void OnAppearedAction()
		{
			base.OnAppearedAction();
			_settingsButtonAnimator.SetBool("IsPaused", true);
			_settings.Show();
			DailyTasksManager.Instance.ShowView();
		}

		protected override void OnParametersChangedAction()
		{
			base.OnParametersChangedAction();
			Assert.Test(TryGetParamByType(out _gameSceneHandler), "Can't find parameter of type " + typeof(GameSceneHandler));
		}

		public void Update()
		{
			if (!_isCloseAnimationStarted)
			{
				return;
			}
			// Polled each frame on base layer 0. The flag is reset before invoking, so the action
			// fires once per close.
			if (_settingsButtonAnimator.GetCurrentAnimatorStateInfo(0).IsName("UPButtonsClose"))
			{
				_isCloseAnimationStarted = false;
				_onClosedButtonsAction.SafeInvoke();
			}
		}

		public void OnHomeButtonClicked()
		{
			if (IsDisappearing || _isCloseAnimationStarted)
			{
				return;
			}
			// Effects are turned off before leaving for the menu.
			_gameSceneHandler.EffectsPool.IsEffectsActive = false;
			Close(OnClosedBeforeHome);
		}

		public void OnPlayButtonClicked()
		{
			if (IsDisappearing || _isCloseAnimationStarted)
			{
				return;
			}
			Close(OnClosedBeforePlay);
		}

		private void OnClosedBeforeHome()
		{
			_gameSceneHandler.SetPauseState(false);
			_gameSceneHandler.CompleteLevel();
			_gameSceneHandler.PlayerCharacterHandler.MovementHandler.StopMovement();
			// Time scale is restored to 1 before the main menu opens.
			Time.timeScale = 1;
			NavigationController.OpenPopUp(PopupType.MainMenu, new List<UnityEngine.Object> { _gameSceneHandler }, false);
		}

		private void OnClosedBeforePlay()
		{
			_gameSceneHandler.HudCanvas.gameObject.SetActive(true);
			// Play resumes only when the HUD countdown of _unpauseTime seconds ends.
			_gameSceneHandler.HudCanvas.ViewTimer(_unpauseTime, () => _gameSceneHandler.SetPauseState(false));
		}

		private void Close(Action callback = null)
		{
			_settingsButtonAnimator.SetBool("IsPaused", false);
			_isCloseAnimationStarted = true;
			// The popup closes only after Update sees the buttons' close animation, and callback
			// runs once the popup has finished closing.
			_onClosedButtonsAction = delegate
			{
				NavigationController.CloseCurrentPopUp(true, delegate
				{
					callback.SafeInvoke();
				});
			};
			_settings.Hide();
			DailyTasksManager.Instance.CloseView();
		}
	}
}
