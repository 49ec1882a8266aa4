/*
 * Sets up the game on launch and hands over to the infinite-mode scene. Awake applies global input
 * and frame-rate settings. Start then loads saved data, registers the concrete services in
 * ServicesLocator, creates the analytics objects, starts cheat detection and initialises social,
 * achievement and in-app purchase services. Once the game scene reports that it has loaded, the
 * main menu popup opens over it, sound volumes are applied and music starts. Everything after
 * Awake runs in static methods that read and write shared state only through ServicesLocator.
 */
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using Assets.PrisaNor.Plugins;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.Services.Audio;
using Assets.Game.Scripts.Services.IAPsStore;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using Object = UnityEngine.Object;

namespace Assets.Game.Scripts.Scenes
{
    /// <summary>
    /// Класс загрузочной сцены
    /// </summary>
    public class LauncherSceneHandler : BaseScene
    {

        #region Inspector fields

        /// <summary>
        /// Set in the inspector; when true, Awake creates the debug menu singleton before anything
        /// else runs.
        /// </summary>
        [SerializeField] private bool _debugMenu;

        #endregion Inspector fields

        #region Not Public Methods

        protected override void Awake()
        {
            base.Awake();
            if (_debugMenu)
            {
                SingletonGameObject<GameDebugMenu>.InitInstance();
            }
            // Only one finger is tracked, and the frame rate is requested at 60 for the whole
            // application.
            Input.multiTouchEnabled = false;
            Application.targetFrameRate = 60;
        }

        protected override void Start()
        {
            base.Start();
            // The order matters: the profile and settings must be loaded before InitServices reads
            // the purchase configs from them. Services must be registered before the cheat
            // detector and store are used through ServicesLocator.
            LanguageManager.Instance.SetLocalizationBySystemLanguage();
            LoadGameStorageData();
            RegisterServices();
            InstantiateIntegrationObjects();
            StartCheaterDetectors();
            InitServices();

            //отправляем статистику о запуске игры
            ServicesLocator.AnalyticService.ApplicationStarted();

            // The handler is attached before the load starts so that it is in place when the scene
            // reports that it is loaded.
            NavigationController.EventSceneLoaded += OnGameSceneLoaded;
            NavigationController.LoadScene(SceneType.InfinitGame);
        }

        /// <summary>
        /// Initialises achievements with the social service as their backend, then the store with
        /// the purchase configs read from the loaded game settings.
        /// </summary>
        private static void InitServices()
        {
            // PlayerPrefs has no "firstLogin" key on a fresh install, so the default of 1 marks
            // the first launch. On that launch, authentication is forced (a remembered decline is
            // ignored) and purchases are restored.
            bool isClean = PlayerPrefs.GetInt("firstLogin", 1) == 1;
            // Achievements are initialised before the social service is assigned to them.
            ServicesLocator.AchivementService.Init();
            ServicesLocator.SocialService.Authenticate(force: isClean);
            ServicesLocator.AchivementService.Service = ServicesLocator.SocialService;

            //инициализация магазина
            var iapSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>();
            ServicesLocator.IapStoreService.Init(iapSettingsContainer.PaidIAPsConfigs.ToList(), string.Empty, "com.spilgames.SlyHikers");

            if (isClean)
            {
                Debug.Log("It's first login. Restoring purchases");
                // The flag is cleared and saved at once, so purchases are restored on the first
                // launch only, even if the restore never completes.
                PlayerPrefs.SetInt("firstLogin", 0);
                PlayerPrefs.Save();
                ServicesLocator.IapStoreService.RestorePurchases(null);
            }
        }

        /// <summary>
        /// Runs once per launch because it detaches itself first. A scene that is not a
        /// GameSceneHandler, or a test level, gets no menu, sound setup or music.
        /// </summary>
        private static void OnGameSceneLoaded(BaseScene sceneHandler)
        {
            NavigationController.EventSceneLoaded -= OnGameSceneLoaded;

            //если загружено не тестовое окно
            var gameHandler = sceneHandler as GameSceneHandler;
            if (gameHandler != null && gameHandler.GameFieldHandler.LevelPathHandler.IsTestLevel == false)
            {
                var popupArgs = new List<Object> { gameHandler };
                NavigationController.OpenPopUp(PopupType.MainMenu, popupArgs);
                InitSounds();
                // Music starts on the next tick, after the menu popup has opened.
                SingletonGameObject<DelaysManager>.Instance.NextTickAction(gameHandler.StartPlayingMusic);
            }
        }

        /// <summary>
        /// A muted category is set to volume 0. Unmuted sounds play at 1, and unmuted music plays
        /// at the menu music volume from the balance settings.
        /// </summary>
        private static void InitSounds()
        {
            AudioCategory soundsCategory = ServicesLocator.AudioService.GetCategory("GameSounds");
            AudioCategory musicCategory = ServicesLocator.AudioService.GetCategory("GameMusic");

            var isSoundMuted = (bool)ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsSoundMuted;
            soundsCategory.Volume = isSoundMuted ? 0 : 1;

            var isMusicMuted = (bool)ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsMusicMuted;
            musicCategory.Volume = isMusicMuted ? 0 : ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>().MenuMusicVolume;
        }

        #region Not Public Methods

        /// <summary>
        /// Загрузка информации сохраненой об игре. 
        /// !Критически важно! НИКОГДА не изменяйте имена переменных внутри контейнеров. Это приведет к переопредлению сохраненых данных
        /// </summary>
        private static void LoadGameStorageData()
        {
            // A failed load only logs a warning, and startup goes on with whatever state the
            // containers hold.
            if (ServicesLocator.GameStorageService.PlayerProfile.Load() == false)
            {
                Debug.LogWarning("Haven't been loaded player profile!");
            }

            if (ServicesLocator.GameStorageService.GameSettings.Load() == false)
            {
                Debug.LogWarning("Haven't been loaded balance!");
            }
        }

        private static void StartCheaterDetectors()
        {
            ServicesLocator.CheatDetectorService.StartObscuredTypesDetection(OnCheaterDetectedAction);
        }

        /// <summary>
        /// Called by the cheat detector; it only marks the player profile as a cheater and does not
        /// stop the game.
        /// </summary>
        private static void OnCheaterDetectedAction()
        {
            Debug.Log("Cheating action detected");
            ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater = true;
        }

        private static void RegisterServices()
        {
            ServicesLocator.RegisterAudioService(new AudioToolkitService());
            ServicesLocator.RegisterCheatDetectorService(new AntiCheatToolkitCheatDetectorService());
            ServicesLocator.RegisterObjectsPoolService(new PrefactoryObjectPoolService());
            ServicesLocator.RegisterFacebookService(new CzFacebookService());

            // In the editor the store and share services are replaced by null implementations, so
            // no real purchase or share calls are made.
            if (Application.isEditor)
            {
                ServicesLocator.RegisterIapStoreService(new NullIAPStoreService());
                ServicesLocator.RegisterGeneralShareService(new NullGeneralShareService());
            }
            else
            {
                ServicesLocator.RegisterIapStoreService(new CzIapStoreService());
                ServicesLocator.RegisterGeneralShareService(new CzGeneralShareService());
            }
        }

        /// <summary>
        /// Loads two prefabs from Resources and creates one instance of each.
        /// </summary>
        private static void InstantiateIntegrationObjects()
        {
            Instantiate(Resources.Load("DaltavikGameAnalytics", typeof(GameObject)));
            Instantiate(Resources.Load("GoogleAnalyticsPrefab", typeof(GameObject)));
        }

        #endregion

        #endregion
    }
}
