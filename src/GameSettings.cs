using Assets.Game.Scripts.Services.AchievementsService;

/// <summary>
/// Read-only balance data; containers are registered in this order on Init.
/// </summary>
public sealed class GameSettings : StorageHandlerBase
{
    protected override void SetContainers()
    {
        AddDataContainer(new IAPsSettingsContainer());
        AddDataContainer(new GameDataBalanceContainer());
        AddDataContainer(new GameBackgroundsSettingsContainer());
        AddDataContainer(new AchievementsSettingsContainer());
        AddDataContainer(new PlayerCharactersSettingsContainer());
    }
}
