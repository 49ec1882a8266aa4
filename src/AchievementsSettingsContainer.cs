/*
 * Persists a list of AchievementSettingInfo entries as a single storage variable and exposes it as
 * AchievementsConfigs. SetVariables creates and registers the variable, so the property works only
 * after it has run.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using Assets.Game.Scripts.Services.Social;

public class AchievementsSettingsContainer : StorageDataContainerBase
{
    #region Variables

    private StorageDataMultyValueList<AchievementSettingInfo> _achievementsConfigsList;

    #endregion

    #region Interface Methods

    protected override void SetVariables() 
    {
        base.SetVariables();
        // Starts from an empty list, and the variable's name comes from CzUtils.GetMemberName
        // applied to the field expression.
        _achievementsConfigsList = new StorageDataMultyValueList<AchievementSettingInfo>(CzUtils.GetMemberName(() => _achievementsConfigsList), new List<AchievementSettingInfo>());
        AddVariable(_achievementsConfigsList);
    }

    #endregion

    public List<AchievementSettingInfo> AchievementsConfigs
    {
        get { return _achievementsConfigsList.Value; }
        set { _achievementsConfigsList.Value = value; }
    }
}
