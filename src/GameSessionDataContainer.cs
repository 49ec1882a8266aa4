/*
 * Holds per-player session data: the infinite level's best score, the lives count, the selected
 * character, and lists of opened characters and achievements. SetVariables creates and registers
 * each variable with its default, and the properties pass reads and writes through to them.
 * Writing LivesNumber also raises EventLivesCountUpdated with the stored count.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

public class GameSessionDataContainer : StorageDataContainerBase
{
    /// <summary>
    /// The lives a new profile starts with; used as the stored lives default below.
    /// </summary>
    private const int FreeLivesNumber = 3;
    /// <summary>
    /// Serves both as the default selected character and as the only entry of the default opened
    /// list, so a new profile already owns the character it starts with.
    /// </summary>
    private const string defaultCharacterId = "default_boys_character";

    public event Action<int> EventLivesCountUpdated;

    protected override void SetVariables()
    {
        base.SetVariables();

        #region Initialize storage variables

        _infiniteLevelBestScore = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _infiniteLevelBestScore), 0);
        AddVariable(_infiniteLevelBestScore);

        _livesNumber = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _livesNumber), FreeLivesNumber);
        AddVariable(_livesNumber);

        _currentCharacterId = new StorageDataSimpleVariable<ObscuredString>(CzUtils.GetMemberName(() => _currentCharacterId), defaultCharacterId);
        AddVariable(_currentCharacterId);

        // The default list must contain defaultCharacterId so that the default selection is among
        // the opened characters.
        _openedCharactersIDsList = new StorageDataSimpleList<ObscuredString>(CzUtils.GetMemberName(() => _openedCharactersIDsList), new List<ObscuredString>
        {defaultCharacterId});
        AddVariable(_openedCharactersIDsList);

        // Achievements start as an empty list.
        _openedAchievements = new StorageDataSimpleList<ObscuredString>(CzUtils.GetMemberName(() => _openedAchievements), new List<ObscuredString> { });
        AddVariable(_openedAchievements);

        #endregion
    }

    #region Variables

    private StorageDataSimpleVariable<ObscuredInt> _infiniteLevelBestScore;
    private StorageDataSimpleVariable<ObscuredInt> _livesNumber;
    private StorageDataSimpleVariable<ObscuredString> _currentCharacterId;
    private StorageDataSimpleList<ObscuredString> _openedCharactersIDsList;
    private StorageDataSimpleList<ObscuredString> _openedAchievements;

    #endregion

    #region Properties

    public ObscuredInt InfiniteLevelBestScore
    {
        get { return _infiniteLevelBestScore.Value; }
        set { _infiniteLevelBestScore.Value = value; }
    }

    public ObscuredInt LivesNumber {
        get { return _livesNumber.Value; }

        // Fires on every write, including one that leaves the count unchanged.
        set {
            _livesNumber.Value = value;

            // The value is read back from the variable after storing and cast to int, so
            // subscribers receive the stored count rather than the incoming argument.
            EventLivesCountUpdated.SafeInvoke((int)_livesNumber.Value);
        }
    }
    
    public ObscuredString CurrentCharacterId
    {
        get { return _currentCharacterId.Value; }
        set { _currentCharacterId.Value = value; }
    }

    public List<ObscuredString> OpenedCharactersIDsList {
        get { return _openedCharactersIDsList.Value; }
        set { _openedCharactersIDsList.Value = value; }
    }

    public List<ObscuredString> OpenedAchievements {
        get { return _openedAchievements.Value; }
        set { _openedAchievements.Value = value; }
    }

    
    #endregion
}
