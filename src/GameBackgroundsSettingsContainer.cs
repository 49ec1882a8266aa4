/*
 * Persists a list of GameBackgroundSettingInfo entries as one storage variable, exposed as
 * BackgroundConfigs. SetVariables creates and registers it, so the property works only after that.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

public class GameBackgroundsSettingsContainer : StorageDataContainerBase
{
    #region Variables

    private StorageDataMultyValueList<GameBackgroundSettingInfo> _backgroundConfigsList;

    #endregion

    #region Interface Methods

    protected override void SetVariables() 
    {
        base.SetVariables();
        // Starts from an empty list, named through CzUtils.GetMemberName from the field
        // expression.
        _backgroundConfigsList = new StorageDataMultyValueList<GameBackgroundSettingInfo>(CzUtils.GetMemberName(() => _backgroundConfigsList), new List<GameBackgroundSettingInfo>());
        AddVariable(_backgroundConfigsList);
    }

    #endregion

    public List<GameBackgroundSettingInfo> BackgroundConfigs
    {
        get { return _backgroundConfigsList.Value; }
        set { _backgroundConfigsList.Value = value; }
    }
}
