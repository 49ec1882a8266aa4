using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.Services;
using UnityEngine;
using Assets.Plugins.ValdariaUtils;

/// <summary>
/// Управляет созданием игрового уровня.
/// </summary>
public class InfinitGameLevelPathHandler : LevelPathHandler 
{
    # region Variable declarations

    /// <summary>
    /// Генерировался ли тутор.
    /// </summary>
    private bool _isTutorialGenerated;

    /// <summary>
    /// Прошел ли пользователь обучение.
    /// </summary>
    private bool _isTutorialComplited;
    
    /// <summary>
    /// Список блоков уровней-обучения.
    /// </summary>
    private List<LevelBlock> _tutorialBlocksList = new List<LevelBlock>();

    private GameSessionDataContainer _gameSessionDataContainer;
    #endregion Variable declarations

    #region Initializations, initializers

    /// <summary>
    /// Инициализирует класс.
    /// </summary>
    public override void Init(CameraMovementController cameraController)
    {
        // The tutorial flag follows the current control type, so switching controls can bring the
        // tutorial block back.
        var dataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();
        _isTutorialComplited = dataContainer.ControlType == PlayerCharacterStepController.StepVariation.TapOrTwo
            ? dataContainer.IsTapOrTwoTutorialComplited
            : dataContainer.IsButtonsTutorialComplited;
        // Read before base.Init so that anything base.Init triggers already sees the session
        // container.
        _gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
        base.Init(cameraController);
    }

    /// <summary>
    /// Загружает блоки уровней.
    /// </summary>
    public override IEnumerator LoadingLevelBlocksDataAsync(System.Action callback)
    {
        // Tutorial blocks are split out only after the base has filled _blocksList, and the
        // caller's callback runs after that split.
        yield return StartCoroutine(base.LoadingLevelBlocksDataAsync(() =>
            {
                LoadTutorialLevelBlocks();
                callback.SafeInvoke();
            }));
    }

    /// <summary>
    /// Загружает блоки обучения.
    /// </summary>
    private void LoadTutorialLevelBlocks()
    {
        foreach (var block in _blocksList)
        {
            // Blocks are copied, not moved, so tutorial blocks stay in _blocksList as well.
            var difficultType = (LevelDificultType)block.LevelDifficult;
            if (difficultType != LevelDificultType.Tutorial)
                continue;
            _tutorialBlocksList.Add(block);
        }

        // Outside a test level an empty tutorial list fails the assertion, because GetGameBlock
        // calls First() on it.
        if (!IsTestLevel)
            Assert.Test(_tutorialBlocksList.Count != 0, "Tutorials blocks list count is zero!");
    }

    #endregion Initializations, initializers

    #region Methods

    /// <summary>
    /// Возвращает блок тестового уровня.
    /// </summary>
    protected override LevelBlock GetTestGameBlock()
    {
        // On a test level a random tutorial block is served while _isTutorialGenerated is false.
        if (_tutorialBlocksList.Count != 0 && !_isTutorialGenerated)
        {
            var block = _tutorialBlocksList[Random.Range(0, _tutorialBlocksList.Count)];
            // Once served, later test blocks come from _blocksList through the base.
            _isTutorialGenerated = _blocksList.Count != 0;
            return block;
        }

        return base.GetTestGameBlock();
    }

    /// <summary>
    /// Возвращает блок игрового уровня.
    /// </summary>
    protected override LevelBlock GetGameBlock()
    {
        // The base result is dropped; the call is kept only for its side effects.
        base.GetGameBlock();
        // At most one tutorial block per handler, and only for a player who has not completed the
        // tutorial.
        if (!_isTutorialComplited && !_isTutorialGenerated)
        {
            _isTutorialGenerated = true;
            // Always the first tutorial block, unlike the random pick in test mode.
            return _tutorialBlocksList.First();
        }

        return GetExperiancedUserUserBlock();
    }

    /// <summary>
    /// Возвращает блок для опытного пользователя.
    /// </summary>
    private LevelBlock GetExperiancedUserUserBlock()
    {
        LevelBlock levelBlock;
        // The first experienced block is always normal, so a run never opens on a hard block.
        if (!_isNormalGenerated)
        {
            levelBlock = _normalBlocks.GetRandomElement();
            _isNormalGenerated = true;
        }
        else
        {
            // ChanceGenerationNormalBlock is a probability in [0,1]; with 0.7, about 70% of later
            // blocks are normal and 30% hard.
            var randomBlocksPool =
                Random.value <
                ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>()
                    .ChanceGenerationNormalBlock ? _normalBlocks : _hardBlocks;
            levelBlock = randomBlocksPool.GetRandomElement();
        }

        return levelBlock;
    }

    /// <summary>
    /// Возвращает обучался ли опытный пользователь.
    /// </summary>
    protected bool IsExperiencedUser
    {
        get
        {
            // Inclusive: a best score equal to ExperiencedPlayerMinScore counts as experienced.
            return _gameSessionDataContainer.InfiniteLevelBestScore >=
                ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>()
                    .ExperiencedPlayerMinScore;
        }
    }

    /// <summary>
    /// Является ли текущий уровень тестовым.
    /// </summary>
    public override bool IsTestLevel
    {
        get
        {
            return base.IsTestLevel;
        }
    }
    #endregion Methods
}
