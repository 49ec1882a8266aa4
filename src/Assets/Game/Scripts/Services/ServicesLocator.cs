/*
 * Static access point for the game's services. Six services are interface-typed: each getter
 * returns the registered instance or, if there is none, creates a Null implementation on first
 * access and caches it. The Register methods overwrite that slot. The other six services are
 * public static fields built when the class is first used, and they can be reassigned directly.
 */
using Assets.Game.Scripts.Services.AchievementsService;
using Assets.Game.Scripts.Services.Audio;
using Assets.Game.Scripts.Services.GameData;

namespace Assets.Game.Scripts.Services
{
    public static class ServicesLocator
    {
        /// <summary>
        /// A null slot means nothing has been registered or null was registered; the getter fills
        /// it with a Null object on the next read.
        /// </summary>
        private static IAudioService _audioService;
        private static ICheatDetectorService _cheatDetectorService;
        private static IObjectsPoolService _objectsPoolService;
        private static IIAPStoreService _iapStoreService;
        private static IFacebookService _facebookService;
        private static IGeneralShareService _generalShareService;

        /// <summary>
        /// These fields are created eagerly with the class, unlike the interface slots, so they
        /// exist before any Register call runs.
        /// </summary>
        public static AchivementService AchivementService = new AchivementService();
        public static AdsService.AdsService AdsService = new AdsService.AdsService();
        public static AnalyticService.AnalyticsService AnalyticService = new AnalyticService.AnalyticsService();
        public static CzGameStorageService GameStorageService = new CzGameStorageService();
        public static MoreGamesService.MoreGamesService MoreGamesService = new MoreGamesService.MoreGamesService();
        public static Social.SocialService SocialService = new Social.SocialService();

        public static IAudioService AudioService
        {
            // Never returns null: registering null just makes the next read create a fresh
            // NullAudioService.
            get { return _audioService ?? (_audioService = new NullAudioService()); }
        }

        public static ICheatDetectorService CheatDetectorService
        {
            get { return _cheatDetectorService ?? (_cheatDetectorService = new NullCheatDetectorService()); }
        }

        public static IObjectsPoolService ObjectsPoolService
        {
            get { return _objectsPoolService ?? (_objectsPoolService = new NullObjectPoolSerice()); }
        }

        public static IIAPStoreService IapStoreService
        {
            get { return _iapStoreService ?? (_iapStoreService = new NullIAPStoreService()); }
        }

        public static IFacebookService FacebookService
        {
            get { return _facebookService ?? (_facebookService = new NullFacebookSevrice()); }
        }

        public static IGeneralShareService GeneralShareService
        {
            get { return _generalShareService ?? (_generalShareService = new NullGeneralShareService()); }
        }

        /// <summary>
        /// Registration replaces only the slot; any caller that already stored the earlier
        /// instance, including a cached Null object, keeps using that instance.
        /// </summary>
        public static void RegisterAudioService(IAudioService service)
        {
            _audioService = service;
        }

        public static void RegisterCheatDetectorService(ICheatDetectorService service)
        {
            _cheatDetectorService = service;
        }

        public static void RegisterObjectsPoolService(IObjectsPoolService service)
        {
            _objectsPoolService = service;
        }

        public static void RegisterIapStoreService(IIAPStoreService service)
        {
            _iapStoreService = service;
        }

        public static void RegisterFacebookService(IFacebookService service)
        {
            _facebookService = service;
        }

        public static void RegisterGeneralShareService(IGeneralShareService service)
        {
            _generalShareService = service;
        }
    }
}
