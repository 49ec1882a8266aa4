/*
 * Persists seven balance and audio settings with their defaults and exposes them as anti-cheat
 * ObscuredFloat and ObscuredInt properties. SetVariables creates each storage variable with a
 * default and registers it with AddVariable. The properties read and write the plain float or int
 * held there, converting implicitly, so they depend on SetVariables having run first.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Linq.Expressions;

public class GameDataBalanceContainer : StorageDataContainerBase
{
    #region Variables

    private StorageDataSimpleVariable<float> _menuMusicVolume;
    private StorageDataSimpleVariable<float> _levelMusicVolume;
    private StorageDataSimpleVariable<int> _roundsNumberForActivationBonusSharingLives;
    private StorageDataSimpleVariable<int> _adsReward;
    private StorageDataSimpleVariable<int> _experiencedPlayerMinScore;
    private StorageDataSimpleVariable<float> _chanceGenerationNormalBlock;
    private StorageDataSimpleVariable<float> _reviveEffectTimer;

    #endregion

    #region Interface Methods

    protected override void SetVariables()
    {
        base.SetVariables();

        // Defaults passed here: menu music 0.3, level music 0.8, rounds for the sharing-lives
        // bonus 10, ads reward 2, experienced-player minimum score 100, normal-block chance 0.3,
        // revive effect timer 5.
        _menuMusicVolume = new StorageDataSimpleVariable<float>(CzUtils.GetMemberName(() => _menuMusicVolume), .3f);
        AddVariable(_menuMusicVolume);

        _levelMusicVolume = new StorageDataSimpleVariable<float>(CzUtils.GetMemberName(() => _levelMusicVolume), .8f);
        AddVariable(_levelMusicVolume);

        _roundsNumberForActivationBonusSharingLives = new StorageDataSimpleVariable<int>(CzUtils.GetMemberName(() => _roundsNumberForActivationBonusSharingLives), 10);
        AddVariable(_roundsNumberForActivationBonusSharingLives);

        _adsReward = new StorageDataSimpleVariable<int>(CzUtils.GetMemberName(() => _adsReward), 2);
        AddVariable(_adsReward);

		_experiencedPlayerMinScore = new StorageDataSimpleVariable<int>(CzUtils.GetMemberName(() => _experiencedPlayerMinScore), 100);
		AddVariable(_experiencedPlayerMinScore);

		_chanceGenerationNormalBlock = new StorageDataSimpleVariable<float>(CzUtils.GetMemberName(() => _chanceGenerationNormalBlock), .3f);
		AddVariable(_chanceGenerationNormalBlock);

		_reviveEffectTimer = new StorageDataSimpleVariable<float>(CzUtils.GetMemberName(() => _reviveEffectTimer), 5f);
		AddVariable(_reviveEffectTimer);
	}

	#endregion

	/// <summary>
	/// The getter converts the stored float to ObscuredFloat and the setter converts back, because
	/// the storage variable's Value is a plain float; the int properties below work the same way
	/// with ObscuredInt.
	/// </summary>
	public ObscuredFloat MenuMusicVolume
    {
        get { return _menuMusicVolume.Value; }
        set { _menuMusicVolume.Value = value; }
    }

    public ObscuredFloat LevelMusicVolume
    {
        get { return _levelMusicVolume.Value; }
        set { _levelMusicVolume.Value = value; }
    }

    public ObscuredInt RoundsNumberForActivationBonusSharingLives
    {
        get { return _roundsNumberForActivationBonusSharingLives.Value; }
        set { _roundsNumberForActivationBonusSharingLives.Value = value; }
    }

    public ObscuredInt AdsReward
    {
        get { return _adsReward.Value; }
        set { _adsReward.Value = value; }
    }    

    public ObscuredInt ExperiencedPlayerMinScore
	{
		get { return _experiencedPlayerMinScore.Value; }
		set { _experiencedPlayerMinScore.Value = value; }
	}

	public ObscuredFloat ChanceGenerationNormalBlock
	{
		get { return _chanceGenerationNormalBlock.Value; }
		set { _chanceGenerationNormalBlock.Value = value; }
	}
    public ObscuredFloat ReviveEffectTimer
    {
        get { return _reviveEffectTimer.Value; }
        set { _reviveEffectTimer.Value = value; }
    }
}
