/*
 * Persists a list of PlayerCharacterSettingInfo entries as one storage variable, exposed as
 * CharatersConfigs. SetVariables creates and registers it, so the property works only after that
 * has run.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using Assets.Game.Scripts.Characters.PlayerCharacter;

public class PlayerCharactersSettingsContainer : StorageDataContainerBase
{
    #region Variables

    private StorageDataMultyValueList<PlayerCharacterSettingInfo> _charactersConfigsList;

    #endregion

    #region Interface Methods

    protected override void SetVariables() 
    {
        base.SetVariables();
        // Starts from an empty list, named through CzUtils.GetMemberName from the field
        // expression.
        _charactersConfigsList = new StorageDataMultyValueList<PlayerCharacterSettingInfo>(CzUtils.GetMemberName(() => _charactersConfigsList), new List<PlayerCharacterSettingInfo>());
        AddVariable(_charactersConfigsList);
    }

    #endregion

    public List<PlayerCharacterSettingInfo> CharatersConfigs
    {
        get { return _charactersConfigsList.Value; }
        set { _charactersConfigsList.Value = value; }
    }
}
