
/// <summary>
/// Groups the session and game data containers and calls Save from Unity's OnDestroy.
/// </summary>
public sealed class PlayerProfile : StorageHandlerBase
{
    protected override void SetContainers()
    {
        AddDataContainer(new GameSessionDataContainer());
        AddDataContainer(new GameDataContainer());
    }

    void OnDestroy()
    {
        Save();
    }
}
