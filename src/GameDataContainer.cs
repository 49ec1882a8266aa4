/*
 * Declares the game's persisted flags and counters as storage variables: sound and music mute,
 * control type, tutorial and share flags, share reward lives, last share date, a cheater flag and
 * five action counters. SetVariables builds each variable with a key and a default and registers
 * it with the container. The properties then read and write those variables' Value. Setting any of
 * the five counters also reports the matching TrackableValue to the achievement service.
 */
using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.Services.AchievementsService;

public class GameDataContainer : StorageDataContainerBase
{
    /// <summary>
    /// base.SetVariables runs first. Each key comes from CzUtils.GetMemberName over a lambda naming
    /// the field, and the second argument is the default used when nothing is stored. Each instance
    /// is assigned to its field before AddVariable, so the properties and the container work on the
    /// same object.
    /// </summary>
    protected override void SetVariables()
    {
        base.SetVariables();

        _isSoundMuted = new StorageDataSimpleVariable<ObscuredBool>(CzUtils.GetMemberName(() => _isSoundMuted), false);
        AddVariable(_isSoundMuted);

        _isMusicMuted = new StorageDataSimpleVariable<ObscuredBool>(CzUtils.GetMemberName(() => _isMusicMuted), false);
        AddVariable(_isMusicMuted);

        // ControlType casts this to PlayerCharacterStepController.StepVariation, so a new profile
        // gets the enum member whose value is 0.
        _controlTypeNumber = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _controlTypeNumber),
            0);
        AddVariable(_controlTypeNumber);
        
        _isButtonsTutorialComplited = new StorageDataSimpleVariable<ObscuredBool>(CzUtils.GetMemberName(() => _isButtonsTutorialComplited),
            false);
        AddVariable(_isButtonsTutorialComplited);

        _isTapOrTwoTutorialComplited = new StorageDataSimpleVariable<ObscuredBool>(CzUtils.GetMemberName(() => _isTapOrTwoTutorialComplited),
            false);
        AddVariable(_isTapOrTwoTutorialComplited);

        _isShareComplited = new StorageDataSimpleVariable<ObscuredBool>(CzUtils.GetMemberName(() => _isShareComplited), false);
        AddVariable(_isShareComplited);

        // A fresh profile starts with a share reward of 2 lives.
        _shareRewardLivesNumber = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _shareRewardLivesNumber), 2);
        AddVariable(_shareRewardLivesNumber);

        // Stored as text via DateTime.ToString, so the default is the minimum date in the invariant
        // culture's format.
        _lastShareResuldDate = new StorageDataSimpleVariable<ObscuredString>(CzUtils.GetMemberName(() => _lastShareResuldDate),
            DateTime.MinValue.ToString(CultureInfo.InvariantCulture));
        AddVariable(_lastShareResuldDate);

        _isCheater = new StorageDataSimpleVariable<ObscuredBool>(CzUtils.GetMemberName(() => _isCheater), false);
        AddVariable(_isCheater);

        _madedStepsCount = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _madedStepsCount), 0);
        AddVariable(_madedStepsCount);

        _madedReverceCount = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _madedReverceCount), 0);
        AddVariable(_madedReverceCount);

        _madedRotateCount = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _madedRotateCount), 0);
        AddVariable(_madedRotateCount);

        _madedReviveCount = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _madedReviveCount), 0);
        AddVariable(_madedReviveCount);

        _madedDailyCount = new StorageDataSimpleVariable<ObscuredInt>(CzUtils.GetMemberName(() => _madedDailyCount), 0);
        AddVariable(_madedDailyCount);
    }

    #region Variables

    private StorageDataSimpleVariable<ObscuredBool> _isSoundMuted;

    private StorageDataSimpleVariable<ObscuredBool> _isMusicMuted;

    private StorageDataSimpleVariable<ObscuredBool> _isButtonsTutorialComplited;
    private StorageDataSimpleVariable<ObscuredBool> _isTapOrTwoTutorialComplited;

    private StorageDataSimpleVariable<ObscuredInt> _controlTypeNumber;

    private StorageDataSimpleVariable<ObscuredBool> _isShareComplited;

    private StorageDataSimpleVariable<ObscuredInt> _shareRewardLivesNumber;

    private StorageDataSimpleVariable<ObscuredString> _lastShareResuldDate;

    //achivements
    private StorageDataSimpleVariable<ObscuredBool> _isCheater;

    private StorageDataSimpleVariable<ObscuredInt> _madedStepsCount;

    private StorageDataSimpleVariable<ObscuredInt> _madedReverceCount;

    private StorageDataSimpleVariable<ObscuredInt> _madedRotateCount;

    private StorageDataSimpleVariable<ObscuredInt> _madedReviveCount;
    private StorageDataSimpleVariable<ObscuredInt> _madedDailyCount;
    #endregion

    #region Properties

    public ObscuredBool IsSoundMuted
    {
        get { return _isSoundMuted.Value; }
        set { _isSoundMuted.Value = value; }
    }

    public ObscuredBool IsMusicMuted
    {
        get { return _isMusicMuted.Value; }
        set { _isMusicMuted.Value = value; }
    }

    /// <summary>
    /// Stored as an int. The getter casts ObscuredInt to int and then to the enum, and the setter
    /// casts the enum back to int. An int with no matching member still casts to the enum without
    /// error.
    /// </summary>
    public PlayerCharacterStepController.StepVariation ControlType {
        get { return (PlayerCharacterStepController.StepVariation)(int)_controlTypeNumber.Value; }

        set { _controlTypeNumber.Value = (int)value; }
    }

    /// <summary>
    /// Exposed as a plain bool while stored as ObscuredBool, which relies on the implicit
    /// conversions between the two types.
    /// </summary>
    public bool IsButtonsTutorialComplited
    {
        get { return _isButtonsTutorialComplited.Value; }
        set { _isButtonsTutorialComplited.Value = value; }
    }

    public bool IsTapOrTwoTutorialComplited
    {
        get { return _isTapOrTwoTutorialComplited.Value; }
        set { _isTapOrTwoTutorialComplited.Value = value; }
    }

    public ObscuredBool IsShareComplited {
        get { return _isShareComplited.Value; }
        set { _isShareComplited.Value = value; }
    }

    public ObscuredInt ShareRewardLivesNumber {
        get { return _shareRewardLivesNumber.Value; }

        set { _shareRewardLivesNumber.Value = value; }
    }

    /// <summary>
    /// Written and parsed in the invariant culture, so a change of the device's culture does not
    /// break the saved string.
    /// </summary>
    public DateTime LastRewardShareDate
    {
        // The default text that SetVariables writes parses back to DateTime.MinValue, so a profile
        // that never shared reads as the earliest possible date.
        get { return Convert.ToDateTime(_lastShareResuldDate.Value, CultureInfo.InvariantCulture); }
        set { _lastShareResuldDate.Value = value.ToString(CultureInfo.InvariantCulture); }
    }

    //achivements
    public ObscuredBool IsCheater
    {
        get { return _isCheater.Value; }
        set { _isCheater.Value = value; }
    }

    /// <summary>
    /// The value is stored before progress is reported, so anything that reads the property during
    /// the report sees the new count. For example, MadedStepsCount++ reads 4, stores 5, and then
    /// reports MadedStepsCount.
    /// </summary>
    public ObscuredInt MadedStepsCount {
        get { return _madedStepsCount.Value; }
        set {
            _madedStepsCount.Value = value;
            ServicesLocator.AchivementService.ReportProgress(TrackableValue.MadedStepsCount);
        }
    }

    public ObscuredInt MadedReverceCount
    {
        get { return _madedReverceCount.Value; }
        set {
            _madedReverceCount.Value = value;
            ServicesLocator.AchivementService.ReportProgress(TrackableValue.MadedReverceCount);
        }
    }

    public ObscuredInt MadedRotateCount {
        get { return _madedRotateCount.Value; }
        set {
            _madedRotateCount.Value = value;
            ServicesLocator.AchivementService.ReportProgress(TrackableValue.MadedRotateCount);
        }
    }

    public ObscuredInt MadedReviveCount
    {
        get { return _madedReviveCount.Value; }
        set {
            _madedReviveCount.Value = value;
            ServicesLocator.AchivementService.ReportProgress(TrackableValue.MadedReviveCount);
        }
    }

    /// <summary>
    /// As with the other four counters, every write reports progress, even when the value is
    /// unchanged, because nothing compares the old and new values.
    /// </summary>
    public ObscuredInt MadedDailyCount {
        get { return _madedDailyCount.Value; }
        set {
            _madedDailyCount.Value = value;
            ServicesLocator.AchivementService.ReportProgress(TrackableValue.MadedDailyCount);
        }
    }

    #endregion
}
