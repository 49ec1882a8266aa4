using Assets.PrisaNor.Plugins;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A lives pack of the shop: an IAP item that also carries the number of lives it gives.
/// </summary>
public class LivesIAPInfo : IapInfo
{
    private int _purchasedLives;

    public LivesIAPInfo()
        : base("LivesIAPInfo")
    {
    }

    public ObscuredInt PurchasedLives
    {
        get { return _purchasedLives; }
        set { _purchasedLives = value; }
    }

    public override void SaveToStorage(StorageBase storage)
    {
        base.SaveToStorage(storage);
        storage.SetSimpleValue(Key + "purchased_lives", _purchasedLives);
    }

    public override bool LoadFromStorage(StorageBase storage)
    {
        var success = base.LoadFromStorage(storage);
        success &= storage.GetSimpleValue(Key + "purchased_lives", out _purchasedLives);
        return success;
    }
}
