/*
 * Builds the two storage handlers when constructed. Each one is instantiated from its prefab path
 * and has Init called before the next is made, then it is exposed through an IStorageHandler
 * property.
 */
namespace Assets.Game.Scripts.Services.GameData
{
    public class CzGameStorageService
    {
        public const string PlayerProfilePrefabPath = "Prefabs/Services/Storage/PlayerProfile";
        public const string GameSettingsPrefabPath = "Prefabs/Services/Storage/GameSettings";

        public CzGameStorageService()
        {
            // Init runs straight after instantiation, so PlayerProfile is ready before
            // GameSettings is created.
            PlayerProfile = CzUnityUtils.InstantiateObjectByPrefabPath<PlayerProfile>(PlayerProfilePrefabPath, true);
            PlayerProfile.Init();

            GameSettings = CzUnityUtils.InstantiateObjectByPrefabPath<GameSettings>(GameSettingsPrefabPath, true);
            GameSettings.Init();
        }

        public IStorageHandler PlayerProfile { get; protected set; }
        public IStorageHandler GameSettings { get; protected set; }
    }
}
