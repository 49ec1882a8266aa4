using Assets.PrisaNor.Plugins;

/// <summary>
/// A character offered for purchase; PurchasedProductGameId is the character's id.
/// </summary>
public class CharacterIAPInfo : IapInfo
{
    public CharacterIAPInfo()
        : base("CharacterIAPInfo")
    {
    }
}
