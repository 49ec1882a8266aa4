/*
 * Runs one play session of the game scene, from loading through the character's life on the level
 * path. Init resets per-round state, CoreLoading prepares pools, background and level data over
 * several frames, and OnAppearedAction subscribes to level path events before asking for the first
 * block. When that block is about to appear, the character is respawned on it; landing, a touch on
 * the HUD or a revive then lead to StartCharacterMovement, which hooks the step, direction and
 * effect handlers that CompleteLevel later removes. Update drives the field, the character, the
 * controls and the revive timer, gated by the loaded and moving flags. The pause and moving flags
 * are static, so every instance reads the same values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI.HUD;
using Assets.Game.Scripts.UI.PopUps;
using Assets.Game.Scripts.UI.PopUps.InfinitGameOverPopup;
using DailyTasks;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Scene;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Game.Scripts.Scenes
{
    /// <summary>
    /// Scene controller whose virtual methods (SendLevelStatistic, CompleteLevel,
    /// StartCharacterMovement and the event handlers) let subclasses change how a round is played.
    /// </summary>
    public class GameSceneHandler : BaseScene
	{
		/// <summary>
		/// Signature of CharacterHandlerChanged; it carries no arguments, so listeners read
		/// PlayerCharacterHandler to get the new character.
		/// </summary>
		public delegate void CharacterHandlerChangedDelegate ();
		
		#region Events
		
		/// <summary>
		/// Raised by the PlayerCharacterHandler setter on every assignment, so it fires on each
		/// respawn, even when the pool hands back the same instance.
		/// </summary>
		public event CharacterHandlerChangedDelegate CharacterHandlerChanged;
		
		#endregion
		
		#region Fields
		
		[SerializeField]
		protected GameFieldHandler _gameFieldHandler;
		[SerializeField]
		protected CharacterControllHandler _characterControllHandler;
		[SerializeField]
		protected HUDCanvas _uiHUDCanvas;

		/// <summary>
		/// Set only when the first block is about to be instantiated; until then Update ticks just
		/// the field, and OnDestroy skips its teardown.
		/// </summary>
		protected bool IsLevelLoaded;
		/// <summary>
		/// Time scale restored when the game is unpaused; pausing sets Time.timeScale to 0.
		/// </summary>
		protected float GameTimeScale = 1f;
		
		/// <summary>
		/// True from a revive until the revive timer elapses or CompleteLevel runs; it gates the
		/// timer's start in StartCharacterMovement and its ticking in Update.
		/// </summary>
		private bool _isCharacterRevived;
		/// <summary>
		/// Once CompleteLevel sets this, the Stay handler no longer restarts movement and
		/// OnApplicationPause no longer pauses a running level.
		/// </summary>
		private bool _isLevelCompleted;

		/// <summary>
		/// Replaced on every step with the panels between the repulsion panel and the collided
		/// panel.
		/// </summary>
		private List<PanelCharacterHandler> _deactivatedPanels = new List<PanelCharacterHandler>();

		/// <summary>
		/// Started on the first movement after a revive; when it elapses, the revive immortality
		/// ends.
		/// </summary>
		private readonly CzTimer _reviveEffectTimer = new CzTimer();
		
		protected bool IsLevelStarted;
		protected PlayerCharactersPool PlayerCharactersPool;
		protected GameDataContainer GameDataContainer;

		private PlayerCharacterHandler _playerCharacterHandler;
		
		#endregion
		
		#region Properties

        /// <summary>
        /// Created in CoreLoading; StartCharacterMovement, CompleteLevel and the step handlers use
        /// it.
        /// </summary>
        public EffectsPool EffectsPool { get; protected set; }

        public GameFieldHandler GameFieldHandler
        {
            get { return _gameFieldHandler; }
        }

        public HUDCanvas HudCanvas
        {
            get { return _uiHUDCanvas; }
        }

        /// <summary>
        /// Looked up in the scene by Init, which uses it at once, so the scene needs one before
        /// loading begins.
        /// </summary>
        public CameraMovementController CameraMovementController { get; private set; }

        /// <summary>
        /// Setting it stores the character first and then raises CharacterHandlerChanged, so
        /// listeners already see the new value.
        /// </summary>
        public PlayerCharacterHandler PlayerCharacterHandler
        {
            get { return _playerCharacterHandler; }

            private set
            {
                _playerCharacterHandler = value;

                if (CharacterHandlerChanged != null)
                {
                    CharacterHandlerChanged();
                }
            }
        }

        /// <summary>
        /// Written only by SetPauseState.
        /// </summary>
        public static bool IsPaused { get; private set; }

        /// <summary>
        /// Becomes true when movement starts or the game is unpaused, and false on pause or in
        /// CompleteLevel; it picks the music track and gates control ticking.
        /// </summary>
        public static bool IsLevelMovingStarted { get; protected set; }

        /// <summary>
        /// Doubles with each death and is capped at 99: DeathCount 0 gives 1, 3 gives 8, 6 gives
        /// 64, and 7 gives 128, which is capped to 99.
        /// </summary>
        public virtual int RevivingNumberLives
        {
            get
            {
				int lives = (int)System.Math.Pow(2, DeathCount);
				lives = lives > 99 ? 99 : lives;
				return lives;
            }
        }

        /// <summary>
        /// Reset to 0 by Init.
        /// </summary>
        public int DeathCount { get; set; }

        /// <summary>
        /// Static, so it counts rounds across scene instances; each Init adds one and nothing here
        /// resets it.
        /// </summary>
        public static int RoundsNumberInSession { get; set; }

        public static bool IsRewardShareUsedInSession { get; set; }

        public static bool IsRewardedShare { get; set; }
        
        /// <summary>
        /// False while the field, the path or the current block is still missing; otherwise it
        /// compares the block's difficulty with the Tutorial value.
        /// </summary>
        public bool IsTutorialActive
        {
            get
            {
                if (GameFieldHandler == null || GameFieldHandler.LevelPathHandler == null || GameFieldHandler.LevelPathHandler.CurrentLevelBlock == null)
                {
                    return false;
                }

                return GameFieldHandler.LevelPathHandler.CurrentLevelBlock.LevelDifficult == (int)LevelDificultType.Tutorial;
            }
        }
        
        public bool CanReviveScreenShow { get; set; }

        public int CurrentScore { get; protected set; }

        #endregion
		
		#region Methods
		
		/// <summary>
		/// Runs before CoreLoading. The HUD stays hidden here and is shown again after a revive;
		/// the round counter and the daily tasks observer both record a new round.
		/// </summary>
		public override void Init()
		{
			CameraMovementController = FindObjectOfType<CameraMovementController>();
			CameraMovementController.Init();

			_uiHUDCanvas.gameObject.SetActive(false);

            IsLevelStarted = false;
			_isLevelCompleted = false;
	        DeathCount = 0;
			RoundsNumberInSession++;
			GameDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();

            DailyTasksManager.Instance.Observer.OnStartRound();
		}

		/// <summary>
		/// Yields a frame between steps. The level path needs the camera controller from Init, and
		/// both pools must exist before the first block triggers a respawn; the method finishes
		/// once the block data has loaded.
		/// </summary>
		protected override IEnumerator CoreLoading()
		{
			ServicesLocator.ObjectsPoolService.Initialize();
			yield return 0;

			CameraMovementController.BackgroundController.BackgroundEmitter.Init(BackgroundController.CurrentBackgroundInfo.Type);
			yield return 0;

			_gameFieldHandler.LevelPathHandler.Init(CameraMovementController);
			yield return 0;

		    EffectsPool = EffectsPool.Instantiate(gameObject);
            
            PlayerCharactersPool = PlayerCharactersPool.Instantiate(gameObject);

			yield return StartCoroutine(_gameFieldHandler.LevelPathHandler.LoadingLevelBlocksDataAsync());
		}

		/// <summary>
		/// The tutorial flag checked depends on the chosen control type, and the block-deactivation
		/// listener is added only while that tutorial is unfinished. GenerateNextBlock comes last
		/// so that OnBlockWillInstanted is already subscribed when the first block is generated.
		/// </summary>
		public override void OnAppearedAction()
		{
			base.OnAppearedAction();

			//NOTE: check for tap tutorial flag - this flag is controll type
		    bool isTutorialDone = (GameDataContainer.ControlType == PlayerCharacterStepController.StepVariation.TapOrTwo)
		                              ? GameDataContainer.IsTapOrTwoTutorialComplited
		                              : GameDataContainer.IsButtonsTutorialComplited;
           

            if (!isTutorialDone)
            {
                _gameFieldHandler.LevelPathHandler.EventBlockDeactivated += OnBlockDeactivated;
            }

            _gameFieldHandler.LevelPathHandler.EventPanelActivated += OnPanelActivated;
			_gameFieldHandler.LevelPathHandler.EventBlockWillInstanted += OnBlockWillInstanted;
			_gameFieldHandler.LevelPathHandler.GenerateNextBlock();
		}

		protected virtual void Update()
		{
			if (!IsElementActive)
			{
				return;
			}

			_gameFieldHandler.Tick();

			if (!IsLevelLoaded)
			{
				return;
			}
            
			// Escape is handled only once the level is loaded.
			OsControllButtonsActions();

		    // PlayerCharacterHandler is set by the respawn that also sets IsLevelLoaded, so it
		    // exists from this point on.
		    PlayerCharacterHandler.Tick();

			if (IsLevelMovingStarted)
			{
				_characterControllHandler.Tick();

				// The revive timer ticks only while the level moves, so a pause also stops the
				// immortality countdown.
				if (_isCharacterRevived)
				{
					_reviveEffectTimer.Tick();
				}
			}
		}

		/// <summary>
		/// Handles the Escape key in priority order. It does nothing while an ad or the more-games
		/// screen is showing; otherwise it closes the top popup, clears a menu state, cancels an
		/// open revive dialog, quits from a menu, resumes from pause, or pauses through the HUD.
		/// Buttons are pressed by sending a submit event to their GameObject, so their own click
		/// handlers run.
		/// </summary>
		private void OsControllButtonsActions()
		{
			if (!Input.GetKeyDown(KeyCode.Escape))
			{
				return;
			}

            if (ServicesLocator.AdsService.IsShoving)
            {
                return;
            }
            
            if (ServicesLocator.MoreGamesService.IsShoving)
            {
                return;
            }
            
			if (!NavigationController.IsPopUpsNavigationStackEmpty)
			{
				NavigationController.CloseCurrentPopUp();
				return;
			}

			var menuPopup = NavigationController.CurrentPopup as MenuPopUpBase;
			
			if (menuPopup != null)
			{
				if (menuPopup.MenuState != MenuPopUpBase.MenuStates.Clear)
				{
					menuPopup.ClearCurrentState();
					return;
				}
				// Checked inside the menu branch, so the game-over popup is handled here as a
				// MenuPopUpBase.
				var infinitGameOverPopup = NavigationController.CurrentPopup as InfinitGameOverPopup;

				if (infinitGameOverPopup != null && infinitGameOverPopup.ReviveDialog != null &&
				    infinitGameOverPopup.ReviveDialog.IsOpen && infinitGameOverPopup.ReviveDialog.CanselButton != null)
                {
	                ExecuteEvents.Execute(infinitGameOverPopup.ReviveDialog.CanselButton.gameObject,
	                                      new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
	                return;
                }

                // A menu popup in the Clear state with no open revive dialog quits the
                // application.
                Application.Quit();
				return;
			}

			var pausePopup = NavigationController.CurrentPopup as PausePopUp;

			if (pausePopup != null && pausePopup.ResumeButton != null)
			{
                ExecuteEvents.Execute(pausePopup.ResumeButton.gameObject, new PointerEventData(EventSystem.current),
                                          ExecuteEvents.submitHandler);
				return;
			}

			// When no popup claims the key, the HUD pause button is pressed.
			if (HudCanvas != null && HudCanvas.PauseButton != null)
			{
                ExecuteEvents.Execute(HudCanvas.PauseButton.gameObject, new PointerEventData(EventSystem.current),
                                      ExecuteEvents.submitHandler);

				return;
			}
		}

		/// <summary>
		/// Unity calls this with true when the app goes to the background; the profile is saved and
		/// the game pauses through the HUD if it was already paused with the HUD visible, or if the
		/// level is moving and not completed. On resume (false) nothing happens.
		/// </summary>
		public void OnApplicationPause(bool isPauseActivate)
		{
            if (!isPauseActivate)
            {
                return;
            }

            ServicesLocator.GameStorageService.PlayerProfile.Save();
          
            //NOTE: correct pause logic. If level started and player alives pause him.
            if ((IsPaused && HudCanvas.gameObject.activeInHierarchy) || (IsLevelMovingStarted && !_isLevelCompleted))
            {
				_uiHUDCanvas.OnPauseButtonClicked();
			}
		}

        /// <summary>
        /// Statistics are sent and CompleteLevel runs first, so the step and effect handlers are
        /// removed. The rest runs only after loading, because it touches objects that exist only
        /// once the first block has appeared.
        /// </summary>
        protected override void OnDestroy()
        {
			SendLevelStatistic();

			CompleteLevel();

            //NOTE: correct deactivation for leaved scene before finish loading.
            if (IsLevelLoaded && PlayerCharacterHandler != null)
            {
                PlayerCharacterHandler.MovementHandler.MadeStepsCount = 0;
                EffectsPool.ResetEffectsData();
                _gameFieldHandler.LevelPathHandler.EventPanelActivated -= OnPanelActivated;
                CameraMovementController.Reset();
                _gameFieldHandler.DeInit();
            }

            base.OnDestroy();
        }

		/// <summary>
		/// Starts the menu track on the camera and chains OnTrackEndedCallback, which keeps music
		/// playing one track after another.
		/// </summary>
		public void StartPlayingMusic()
		{
			AudioCategory audioCategory = ServicesLocator.AudioService.GetCategory("GameMusic");
			AudioItem audioItem = audioCategory.AudioItems.ToList().Find(item => item.Name == "music_menu");
			AudioObject audioObject = ServicesLocator.AudioService.Play(audioItem.Name, CameraMovementController.Camera.transform);
			audioObject.completelyPlayedDelegate += OnTrackEndedCallback;
		}

		/// <summary>
		/// Each finished track unsubscribes itself and starts the next one: the game track while
		/// the level is moving, otherwise the menu track, so music changes only at track
		/// boundaries.
		/// </summary>
		private void OnTrackEndedCallback(AudioObject audioObject)
		{
			audioObject.completelyPlayedDelegate -= OnTrackEndedCallback;

			AudioCategory audioCategory = ServicesLocator.AudioService.GetCategory("GameMusic");
			AudioItem audioItem = IsLevelMovingStarted ? audioCategory.AudioItems.ToList().Find(item => item.Name == "music_game") : audioCategory.AudioItems.ToList().Find(item => item.Name == "music_menu");
			AudioObject newAudioObject = ServicesLocator.AudioService.Play(audioItem.Name, CameraMovementController.Camera.transform);
			newAudioObject.completelyPlayedDelegate += OnTrackEndedCallback;
		}

		/// <summary>
		/// Removing a handler that was never added is a no-op in C#, so the unsubscribes do not
		/// fail when OnDestroy runs this again. The flags are set even when there is no character.
		/// </summary>
		public virtual void CompleteLevel()
		{
			if (PlayerCharacterHandler != null)
			{
				_isCharacterRevived = false;
				PlayerCharacterHandler.EventEffectApplaingComplited -= OnEffectApplaingComplited;
				PlayerCharacterHandler.MovementHandler.EventDirrectionChanged -= OnDirrectionChanged;
				PlayerCharacterHandler.MovementHandler.StepController.EventWillMade -= OnStepWillMade;
				PlayerCharacterHandler.MovementHandler.StepController.EventWasMade -= OnStepWasMade;
				EffectsPool.IsEffectsActive = false;
				_characterControllHandler.DeInit();
			}
			
			_isLevelCompleted = true;
			IsLevelMovingStarted = false;
		}

		/// <summary>
		/// Pausing lowers a nonzero StepMultiplier by one (2 becomes 1, 0 stays 0), turns the
		/// controls off, freezes time and stops the reverse sound. Resuming restores GameTimeScale,
		/// re-inits the controls with their previous touch type and reapplies the direction so the
		/// reverse label and sound return. Both branches need a character.
		/// </summary>
		public void SetPauseState(bool isPause)
		{
			if (isPause)
			{
				if (PlayerCharacterHandler.MovementHandler.StepController.StepMultiplier != 0)
				{
                    PlayerCharacterHandler.MovementHandler.StepController.StepMultiplier--;
				}
				
				_characterControllHandler.DeInit();
				IsLevelMovingStarted = false;
				Time.timeScale = 0;
				ServicesLocator.AudioService.Stop("reverse_direction");
			}
			else
			{
				Time.timeScale = GameTimeScale;
				IsLevelMovingStarted = true;
				_characterControllHandler.Init(PlayerCharacterHandler, _characterControllHandler.CurrentTouchsControType);
				OnDirrectionChanged(PlayerCharacterHandler.MovementHandler.Direction);
			}
			
			IsPaused = isPause;
		}

		/// <summary>
		/// Takes the character chosen in the session data from the pool; assigning it raises
		/// CharacterHandlerChanged before Respawn places it.
		/// </summary>
		private void RespawnCharacter(Vector2 respawnPoint, float stepDistance)
		{
			var gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
			string characterId = gameSessionDataContainer.CurrentCharacterId;
			PlayerCharacterHandler character = PlayerCharactersPool.GetCharacterById(characterId);
			character.Init(stepDistance);
			PlayerCharacterHandler = character;
			PlayerCharacterHandler.Respawn(respawnPoint);
		}
		
		/// <summary>
		/// The state listener is a one-shot, because OnCharacterStateChanged removes itself on the
		/// next state change.
		/// </summary>
		public void ReviveCharacter()
		{
			PlayerCharacterHandler.EventStateChanged += OnCharacterStateChanged;
			PlayerCharacterHandler.ChangeCharacterState(PlayerCharacterState.Revive);
            
		    DailyTasksManager.Instance.Observer.OnEvent(ReviveEvent.instance);           
		}

		protected virtual void SendLevelStatistic()
		{
		    
		}

		/// <summary>
		/// One-shot listener. After a revive, a character moving in reverse is turned back to
		/// Direct, the panels are reoriented and the camera moves to the last repulsion panel; it
		/// then stands, the HUD is shown and play waits for a touch. A Stay state, reached when
		/// OnTouchedForStart was waiting, starts movement unless the level is completed.
		/// </summary>
		private void OnCharacterStateChanged(PlayerCharacterState state)
		{
			PlayerCharacterHandler.EventStateChanged -= OnCharacterStateChanged;
           
			switch (state)
			{
				case PlayerCharacterState.Revive:

					if (PlayerCharacterHandler.MovementHandler.Direction != Movement.DirectionType.Direct)
					{
						PlayerCharacterHandler.MovementHandler.ChangeDirection();
						OnDirrectionChanged(PlayerCharacterHandler.MovementHandler.Direction);
						bool isDirect = PlayerCharacterHandler.MovementHandler.Direction == Movement.DirectionType.Direct;
						GameFieldHandler.LevelPathHandler.ChangePanelsOrientaion(isDirect);

					    var repPanel = PlayerCharacterHandler.MovementHandler.StepController.LastRepulsionPanel;

                        // Prefers the active panel with the same number and falls back to the
                        // stored repulsion panel.
                        var panel = GameFieldHandler.LevelPathHandler.GetActivePanelByNumber(repPanel.PanelInfo.Number)
                                    ?? repPanel;

						if (panel != null)
						{
							Vector2 targetPoint = panel.transform.position;
							targetPoint += (Vector2)(panel.transform.up * CameraMovementController.CameraPointOffset);
							CameraMovementController.Move(targetPoint, 25f, null);
						}
					}

					// The listener was already removed above, so this Stay change does not
					// re-enter this handler.
					PlayerCharacterHandler.ChangeCharacterState(PlayerCharacterState.Stay);
					_uiHUDCanvas.gameObject.SetActive(true);
					_uiHUDCanvas.WaitTouchToStart(OnTouchedForStart);
					_isCharacterRevived = true;
					break;
				
				case PlayerCharacterState.Stay:
					
					if (!_isLevelCompleted)
					{
						StartCharacterMovement();
					}
					
					break;
			}
		}

		/// <summary>
		/// One-shot. Each ball loses its revive immortality and goes back to the Usual type, unless
		/// the immortality effect has activated that ball itself.
		/// </summary>
		private void OnReviveEffectTimerElapsed()
		{
			_reviveEffectTimer.EventTimerElapsed -= OnReviveEffectTimerElapsed;
			var immortalityEffect = (ImmortalityEffect) EffectsPool.GetEffectByType(EffectType.Immortality);

			if (!immortalityEffect.IsBallActivateEffect(PlayerCharacterHandler.JoggingBall))
			{
				PlayerCharacterHandler.JoggingBall.ChangeTypeAsync(BallType.Usual, 1f);
				PlayerCharacterHandler.JoggingBall.IsImmortal = false;
			}

			if (!immortalityEffect.IsBallActivateEffect(PlayerCharacterHandler.MovingBall))
			{
				PlayerCharacterHandler.MovingBall.ChangeTypeAsync(BallType.Usual, 1f);
				PlayerCharacterHandler.MovingBall.IsImmortal = false;
			}
			
			_isCharacterRevived = false;
		}

		/// <summary>
		/// Applies the level music volume unless music is muted, resets the score, enables effects
		/// and hooks the step, direction and effect handlers that CompleteLevel removes. The order
		/// matters: the handlers and the timer are set up before the character enters Move and the
		/// moving flag is raised.
		/// </summary>
		protected virtual void StartCharacterMovement()
		{
			if (!GameDataContainer.IsMusicMuted)
			{
				ServicesLocator.AudioService.SetCategoryVolume("GameMusic", ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>().LevelMusicVolume);
			}
			
			OnDirrectionChanged(PlayerCharacterHandler.MovementHandler.Direction);
			// Tutorial blocks start locked (the step tutorials loosen it), all others take free taps.
			CharacterControllHandler.TouchsControlType touchCotrollType = IsTutorialActive ? CharacterControllHandler.TouchsControlType.Lock : CharacterControllHandler.TouchsControlType.Full;
			_characterControllHandler.Init(PlayerCharacterHandler, touchCotrollType);
			CurrentScore = 0;
			EffectsPool.IsEffectsActive = true;
			
			PlayerCharacterHandler.EventEffectApplaingComplited += OnEffectApplaingComplited;
			PlayerCharacterHandler.MovementHandler.StepController.EventWasMade += OnStepWasMade;
			PlayerCharacterHandler.MovementHandler.EventDirrectionChanged += OnDirrectionChanged;
			PlayerCharacterHandler.MovementHandler.StepController.EventWillMade += OnStepWillMade;

			// The timer starts only on the first start after a revive, with its duration taken
			// from the balance settings.
			if (_isCharacterRevived)
			{
				_reviveEffectTimer.EventTimerElapsed += OnReviveEffectTimerElapsed;
				_reviveEffectTimer.Start(ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>().ReviveEffectTimer);
			}

			PlayerCharacterHandler.ChangeCharacterState(PlayerCharacterState.Move);
			IsLevelMovingStarted = true;
		}

		/// <summary>
		/// If the character already stands, movement starts now; otherwise the start waits for its
		/// next state change.
		/// </summary>
		protected virtual void OnTouchedForStart()
		{
			if (PlayerCharacterHandler.CharacterState == PlayerCharacterState.Stay)
			{
				StartCharacterMovement();
			}
			else
			{
				PlayerCharacterHandler.EventStateChanged += OnCharacterStateChanged;
			}
		}

		/// <summary>
		/// One-shot for the first block. The character respawns at the block position plus the
		/// block's respawn offset, with the block's panel distance as step distance. The landing
		/// listener then waits for the first collision, and the background is filled one tick
		/// later.
		/// </summary>
		protected virtual void OnBlockWillInstanted(Vector2 instantiatePosition, LevelBlock levelBlock)
		{
			_gameFieldHandler.LevelPathHandler.EventBlockWillInstanted -= OnBlockWillInstanted;
			IsLevelLoaded = true;

			var currentBlock = _gameFieldHandler.LevelPathHandler.CurrentLevelBlock;
			RespawnCharacter(instantiatePosition + currentBlock.RespawnPointDiff, currentBlock.PanelDistance);

			PlayerCharacterHandler.MovingBall.EventMovingCollision += OnCharacterLanded;

			DelaysManager.Instance.NextTickAction(() =>
			{
				CameraMovementController.BackgroundController.BackgroundEmitter.FillArea(15);
			});
		}

		protected virtual void OnBlockDeactivated(LevelBlock levelBlock)
		{
			// Tutorial blocks, by the same test as IsTutorialActive. Leaving the first one marks the
			// tutorial for the current control type complete and removes the listener.
			if (levelBlock.LevelDifficult == (int)LevelDificultType.Tutorial)
			{
				_gameFieldHandler.LevelPathHandler.EventBlockDeactivated -= OnBlockDeactivated;
			    
                if (GameDataContainer.ControlType == PlayerCharacterStepController.StepVariation.TapOrTwo)
                {
                    GameDataContainer.IsTapOrTwoTutorialComplited = true;
                    ServicesLocator.AnalyticService.TutorialCompleted("touch");
                }
                else
                {
                    GameDataContainer.IsButtonsTutorialComplited = true;
                    ServicesLocator.AnalyticService.TutorialCompleted("button");
                }
			}
		}

		/// <summary>
		/// Shows the panel's given object when its type is not None.
		/// </summary>
		protected virtual void OnPanelActivated(PanelCharacterHandler panel)
		{
			if (panel.PanelInfo.GivenSumbjectType != GivenSubjectType.None)
			{
                panel.Body.ActivategivenObject(panel.PanelInfo.GivenSumbjectType);
			}
		}

		/// <summary>
		/// One-shot: the first collision removes the listener even when it is not with a panel.
		/// Landing on a panel during Respawn moves the character to Stay.
		/// </summary>
		protected virtual void OnCharacterLanded(CharacterBall characterBall, Collision2D collision)
		{
			PlayerCharacterHandler.MovingBall.EventMovingCollision -= OnCharacterLanded;

			var panelBody = collision.gameObject.GetComponent<PanelCharacterBody>();

			if (panelBody == null)
			{
				return;
			}

			if (PlayerCharacterHandler.CharacterState == PlayerCharacterState.Respawn)
			{
				PlayerCharacterHandler.ChangeCharacterState(PlayerCharacterState.Stay);
			}
		}

		/// <summary>
		/// The target panel number is the repulsion panel number plus the direction value times
		/// MaxDistanceMultiplier: with a direction value of 1, panel 10 and multiplier 3, it is 13.
		/// Without a direction change, the camera moves and turns toward that panel.
		/// </summary>
		private void OnStepWillMade(PanelCharacterHandler repulsionPanel, bool isNewDirrection)
		{
			if (repulsionPanel == null)
			{
				return;
			}
			
			int nextPanelNumber = repulsionPanel.PanelInfo.Number + (int)PlayerCharacterHandler.MovementHandler.Direction * PlayerCharacterHandler.MovementHandler.StepController.MaxDistanceMultiplier;
			PanelCharacterHandler nextPanel = GameFieldHandler.LevelPathHandler.GetActivePanelByNumber(nextPanelNumber);
			
			if (nextPanel != null)
			{
				if (!isNewDirrection)
				{
					Vector2 targetPoint = nextPanel.transform.position;
					targetPoint += ((Vector2)nextPanel.transform.up * CameraMovementController.CameraPointOffset);
					CameraMovementController.Move(targetPoint);
					CameraMovementController.AlignRotationTo(nextPanel.transform.eulerAngles.z);
				}

				PlayerCharacterHandler.JoggingBall.SetTargetUpDir(repulsionPanel.transform.eulerAngles.z, 0.1f);
				PlayerCharacterHandler.MovingBall.SetTargetUpDir(nextPanel.transform.eulerAngles.z, 0.3f);
				PlayerCharacterHandler.MovingBall.SetDirection((int)PlayerCharacterHandler.MovementHandler.Direction);

				// Collects the positions of every panel from one step up to the maximum distance,
				// which for the example above are panels 11, 12 and 13, and passes them on so the
				// step distances match the real panel spacing.
				if (!isNewDirrection)
				{
					var positions = new List<Vector3>();

					for (int i = 1; i <= PlayerCharacterHandler.MovementHandler.StepController.MaxDistanceMultiplier; i++)
					{
						nextPanelNumber = repulsionPanel.PanelInfo.Number + (int) PlayerCharacterHandler.MovementHandler.Direction*i;
						PanelCharacterHandler futurePanel = GameFieldHandler.LevelPathHandler.GetActivePanelByNumber(nextPanelNumber);
						positions.Add(futurePanel.transform.position);
					}

					PlayerCharacterHandler.MovementHandler.StepController.UpdateStepDistancesByTargetPositions(positions);
				}
			}
		}

		/// <summary>
		/// Reports the step to daily tasks, counting revert and rotate panels only while the
		/// jogging ball is not immortal. It then applies the collided panel's effects, plays the
		/// tap sound on usual panels or while immortal, and deactivates the panels that were jumped
		/// over.
		/// </summary>
		protected virtual void OnStepWasMade(PanelCharacterHandler collidedPanel, PanelCharacterHandler repulsionPanel)
		{
            DailyTasksManager.Instance.Observer.OnEachStep(PlayerCharacterHandler.MovementHandler.Direction == Movement.DirectionType.Direct,
                                                           PlayerCharacterHandler.MovementHandler.StepController.LastStepMultiplier,
                                                           collidedPanel.PanelType == PanelType.Revert && !PlayerCharacterHandler.JoggingBall.IsImmortal,
                                                           collidedPanel.PanelType == PanelType.Rotate && !PlayerCharacterHandler.JoggingBall.IsImmortal);
			var effects = collidedPanel.EffectsList.Select(effectType => EffectsPool.GetEffectByType(effectType));
			PlayerCharacterHandler.ApplyEffects(collidedPanel, effects.ToList());

			if (collidedPanel.PanelType == PanelType.Usual || PlayerCharacterHandler.JoggingBall.IsImmortal)
			{
                ServicesLocator.AudioService.PlaySound("tap");
			}
			
		    if (repulsionPanel != null)
		    {
				DeactivateItermediatePanels(collidedPanel, repulsionPanel); 
		    }
		}

		/// <summary>
		/// Takes the active panels between the repulsion and collided numbers, leaves out the
		/// repulsion panel, and turns each remaining one to Sadness with its aligning collider off.
		/// </summary>
		private void DeactivateItermediatePanels(PanelCharacterHandler collidedPanel, PanelCharacterHandler repulsionPanel)
		{
			_deactivatedPanels = GameFieldHandler.LevelPathHandler.GetActivePanelsRange(repulsionPanel.PanelInfo.Number, collidedPanel.PanelInfo.Number, false);
			var intermediatePanels = _deactivatedPanels.Where(panel => repulsionPanel != panel);
            
			foreach (PanelCharacterHandler intermediatePanel in intermediatePanels)
			{
				intermediatePanel.Body.AligningPoint.collider2D.enabled = false;
				intermediatePanel.ChangePanelState(PanelState.Sadness);
			}
		}

		/// <summary>
		/// Tells the path which way to build. Revert shows the reverse label and starts its sound;
		/// any other direction stops both.
		/// </summary>
		private void OnDirrectionChanged(Movement.DirectionType dirrection)
		{
			bool isOriented = dirrection == Movement.DirectionType.Direct;
			_gameFieldHandler.LevelPathHandler.ChangeConstructingDirrection(isOriented);
			
			if (dirrection == Movement.DirectionType.Revert)
			{
				_uiHUDCanvas.ReverseMovementLaber.gameObject.SetActive(true);
				ServicesLocator.AudioService.Play("reverse_direction", CameraMovementController.Camera.transform);
			}
			else
			{
				ServicesLocator.AudioService.Stop("reverse_direction");
				_uiHUDCanvas.ReverseMovementLaber.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Only successful effects count. The first use of a Revert effect (UsedCount 0) marks the
		/// first MaxDistanceMultiplier entries of PathPanels as Revert panels.
		/// </summary>
		protected virtual void OnEffectApplaingComplited(FieldObjectEffectBase effect, bool isSuccesfull)
		{
			if (!isSuccesfull)
			{
				return;
			}

			switch (effect.Type)
			{
				case EffectType.Revert:
					if (effect.UsedCount == 0)
					{
                        for (int i = 0; i < PlayerCharacterHandler.MovementHandler.StepController.MaxDistanceMultiplier; i++)
                        {
                            LevelPathHandler.PathPanelInfo panel = GameFieldHandler.LevelPathHandler.PathPanels[i];
                            panel.Type = PanelType.Revert;
                        }
					}
					break;

				default:
					break;
			}
		}
		#endregion
	}
}
