/*
 * Keeps two stored lists of purchase configurations, one of LivesIAPInfo and one of
 * CharacterIAPInfo, and registers both with the base container in SetVariables. Properties read or
 * replace each list, and PaidIAPsConfigs merges both into one IapInfo list.
 */
using System.Collections.Generic;
using System.Linq;

public class IAPsSettingsContainer : StorageDataContainerBase
{
    #region Variables
    private StorageDataMultyValueList<LivesIAPInfo> _livesIapsConfigsList;
    private StorageDataMultyValueList<CharacterIAPInfo> _charactersIapsConfigsList;
    #endregion

    #region Functions
    /// <summary>
    /// Each list starts empty and goes to AddVariable right after creation; the properties
    /// dereference these fields, so reading them before this method runs throws.
    /// </summary>
    protected override void SetVariables()
    {
        base.SetVariables();

        _livesIapsConfigsList = new StorageDataMultyValueList<LivesIAPInfo>(
           CzUtils.GetMemberName(() => _livesIapsConfigsList), new List<LivesIAPInfo>());
        AddVariable(_livesIapsConfigsList);

        _charactersIapsConfigsList = new StorageDataMultyValueList<CharacterIAPInfo>(
            CzUtils.GetMemberName(() => _charactersIapsConfigsList), new List<CharacterIAPInfo>());
        AddVariable(_charactersIapsConfigsList);
    }
    #endregion

    #region Properties
    public List<LivesIAPInfo> LivesIAPsConfigs
    {
        get { return _livesIapsConfigsList.Value; }
        set { _livesIapsConfigsList.Value = value; }
    }

    public List<CharacterIAPInfo> CharactersIAPsConfigs
    {
        get { return _charactersIapsConfigsList.Value; }
        set { _charactersIapsConfigsList.Value = value; }
    }

    public List<Assets.PrisaNor.Plugins.IapInfo> PaidIAPsConfigs
    {
        get
        {
            // A new list is built on every read, lives entries first, then character entries, so
            // adding to or removing from the result leaves the stored lists unchanged.
            List<Assets.PrisaNor.Plugins.IapInfo> allConfigsList = new List<Assets.PrisaNor.Plugins.IapInfo>();
            allConfigsList.AddRange(_livesIapsConfigsList.Value.Select(iapConfig => (Assets.PrisaNor.Plugins.IapInfo)iapConfig));
            allConfigsList.AddRange(_charactersIapsConfigsList.Value.Select(iapConfig => (Assets.PrisaNor.Plugins.IapInfo)iapConfig));
            return allConfigsList;
        }
    }
    #endregion
}
