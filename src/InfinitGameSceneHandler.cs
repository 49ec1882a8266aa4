/*
 * Runs the endless mode. The score is the number of panels reached past a start offset, and that
 * offset keeps moving while the player is on the positive starting block (the Tutorial
 * difficulty), so those panels never score. The handler marks the panel of the stored best score
 * with a star and removes it once the record is matched. It pauses time to show step tutorials on
 * marked panels and counts moves for achievements. When the player dies it opens the game-over
 * popup. It also keeps a list of Facebook friends with higher scores, each paired with a HUD
 * pointer. That pointer is placed on the friend's panel, shown within 40 panels of that score and
 * hidden once the friend is passed.
 */
using System.Collections.Generic;
using Assets;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using UnityEngine;

/// <summary>
/// Класс игровой сцены бесконечного режима
/// </summary>
public class InfinitGameSceneHandler : GameSceneHandler
{
    #region Fields

    /// <summary>
    /// Panel number at which scoring starts, so a panel's step count is its number minus this
    /// value.
    /// </summary>
    private int _startPanelsOffset;
    /// <summary>
    /// Panel that currently shows the best-score star, or null once the record has been matched.
    /// </summary>
    private PanelCharacterHandler _recordPanel;
    private InfinitGameHUDCanvas _infinitGameHUDCanvas;
    /// <summary>
    /// True while the current block is the positive starting block; it decides whether the start
    /// inscription is shown.
    /// </summary>
    private bool _isNeedShowStartInscription;
    /// <summary>
    /// Friends whose score is above the user's own, each paired with the HUD pointer that marks
    /// their panel.
    /// </summary>
    protected List<ScoreToBeat> friendsToBeat = new List<ScoreToBeat>();

    #endregion

    #region Constructors

    /// <summary>
    /// Runs once per application run, before the type is first used, so these session statics are
    /// reset at that point and not on each scene load.
    /// </summary>
    static InfinitGameSceneHandler()
    {
        RoundsNumberInSession = 0;
        IsRewardShareUsedInSession = false;
        IsRewardedShare = false;
    }

    #endregion



    #region Public Methods

    public override void Init()
    {
        base.Init();

        // Throws if the HUD canvas set up by the base class is not the infinite-mode canvas.
        _infinitGameHUDCanvas = (InfinitGameHUDCanvas)_uiHUDCanvas;
    }

    #endregion

    #region Not Public Methods

    protected override void StartCharacterMovement()
    {
        base.StartCharacterMovement();

        if (_isNeedShowStartInscription)
        {
            _infinitGameHUDCanvas.ViewInscription(LocalizedText.StartTutorialId);
        }
        // IsLevelStarted makes the level-start analytics event fire once, not on every restart of
        // movement.
        if (IsLevelStarted == false)
        {
            ServicesLocator.AnalyticService.LevelStart("infinit_level");
            IsLevelStarted = true;
        }
    }

    protected override void OnCharacterLanded(CharacterBall characterBall, Collision2D collision)
    {
        base.OnCharacterLanded(characterBall, collision);

        // Landings on objects without a panel body leave the offset and indicators unchanged.
        var panelBody = collision.gameObject.GetComponent<PanelCharacterBody>();
        if (panelBody == null)
            return;

        //запоминаем сколько панелей до начало этого локального уровня (от нуля)
        _startPanelsOffset = panelBody.GetComponentInParent<PanelCharacterHandler>().PanelInfo.Number + 1;

        // The Tutorial difficulty marks the block of positive starting panels; friend indicators are added
        // only on ordinary blocks here, and for the positive block when it is deactivated.
        if (GameFieldHandler.LevelPathHandler.CurrentLevelBlock.LevelDifficult != (int)LevelDificultType.Tutorial)
            AddFbFriendIndicators();
    }

    protected override void OnPanelActivated(PanelCharacterHandler panel)
    {

        // Panels keep activating as the path grows, so each new panel is checked here against the
        // stored best score.
        base.OnPanelActivated(panel);

        var gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();

        var realStepsCount = panel.PanelInfo.Number - _startPanelsOffset; //сколько сделано шагов в общем с учетом стартовой сложности

        //если на этой панели лучший результат рекорда
        if (realStepsCount == gameSessionDataContainer.InfiniteLevelBestScore && realStepsCount != 0)
        {
            _recordPanel = panel;
            panel.Body.RecordStar.Activate();
        }
    }

    protected override void OnStepWasMade(PanelCharacterHandler collidedPanel, PanelCharacterHandler repulsionPanel)
    {
        base.OnStepWasMade(collidedPanel, repulsionPanel);

        // While on the positive block the offset follows the panel stepped on, so the step count
        // stays 0 and the score cannot grow there.
        if (GameFieldHandler.LevelPathHandler.CurrentLevelBlock.LevelDifficult == (int)LevelDificultType.Tutorial)
        {
            _startPanelsOffset = collidedPanel.PanelInfo.Number;
        }
        else
        {
            // This counter feeds the steps achievement.
            GameDataContainer.MadedStepsCount++;

            var realStepsCount = collidedPanel.PanelInfo.Number - _startPanelsOffset; //сколько сделано шагов в общем с учетом стартовой сложности

            //наращиваем очки в режиме, если их количество больше, чем уже было получено
            if (CurrentScore < realStepsCount)
            {
                CurrentScore = realStepsCount;
                _infinitGameHUDCanvas.StepsCountLabel.Text = CurrentScore.ToString();
            }
        }

        var profileContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();

        //если набрали перебили рекорд, то убираем звезду с панели рекорда
        if (collidedPanel.PanelInfo.Number - _startPanelsOffset >= profileContainer.InfiniteLevelBestScore && _recordPanel != null)
        {
            _recordPanel.Body.RecordStar.HideWithEffects();
            _recordPanel = null;
        }

        //если ступили на обучающую панель, то показываем обучение
        if (collidedPanel.PanelInfo.TutorialAreaType != TutorialAreaType.None)
        {
            // The tutorial is shown 0.22 seconds after the step rather than at once.
            SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
                {
                    TryShowStepTutorial(collidedPanel.PanelInfo.TutorialAreaType, collidedPanel);
                }
                , 0.22f);
        }

        // Passes the step count of the panel just stepped on. On the positive block it is 0, and
        // the check then falls back to CurrentScore.
        CheckVisibilityFbFriendIndicators(collidedPanel.PanelInfo.Number - _startPanelsOffset);

    }

    protected override void OnBlockWillInstanted(Vector2 instantiatePosition, LevelBlock levelBlock)
    {
        base.OnBlockWillInstanted(instantiatePosition, levelBlock);

        //если заспавнился уровень алгоритмически положительных панелей
        _isNeedShowStartInscription = (levelBlock.LevelDifficult == (int)LevelDificultType.Tutorial);

        _infinitGameHUDCanvas.WaitTouchToStart(OnTouchedForStart, !_isNeedShowStartInscription);
    }

    protected override void OnTouchedForStart()
    {
        //если заспавнился уровень алгоритмически положительных панелей
        _isNeedShowStartInscription = (GameFieldHandler.LevelPathHandler.CurrentLevelBlock.LevelDifficult == (int)LevelDificultType.Tutorial);
        _infinitGameHUDCanvas.ChangeScoresInfoState(!_isNeedShowStartInscription);

        base.OnTouchedForStart();
    }

    protected override void OnBlockDeactivated(LevelBlock levelBlock)
    {
        base.OnBlockDeactivated(levelBlock);

        // The score info is shown in both branches: only for ordinary blocks here, and for the
        // positive block in the branch below.
        var isGoodBlock = levelBlock.LevelDifficult == (int)LevelDificultType.Tutorial;

        _infinitGameHUDCanvas.ChangeScoresInfoState(!isGoodBlock);

        //если блок с позитивными панелями
        if (isGoodBlock)
        {
            _infinitGameHUDCanvas.ViewInscription(LocalizedText.LetsGoId);
            _infinitGameHUDCanvas.ChangeScoresInfoState(true);
            // Leaving the positive block rebuilds the friend indicators, because OnCharacterLanded
            // skipped them while on that block.
            AddFbFriendIndicators();
        }
    }

    protected override void OnEffectApplaingComplited(FieldObjectEffectBase effect, bool isSuccesfull)
    {
        base.OnEffectApplaingComplited(effect, isSuccesfull);

        // Effects that fail to apply change nothing here.
        if (!isSuccesfull)
            return;

        // The scene itself is passed to the game-over popup as its argument.
        var args = new List<Object>()
        {
            this
        };

        switch (effect.Type)
        {
            case EffectType.Dead:
                ServicesLocator.AnalyticService.PlayerDies("infinit_level");
                CompleteLevel();

                ServicesLocator.AudioService.Stop("reverse_direction");
                _uiHUDCanvas.ReverseMovementLaber.gameObject.SetActive(false);
                IsLevelMovingStarted = _uiHUDCanvas.IsElementActive = false;

                // Lets the game-over popup offer a revive.
                CanReviveScreenShow = true;

                NavigationController.OpenPopUp(PopupType.InfinitGameOver, args);
                break;
            case EffectType.Revert:
                // The Revert and Rotate effects each raise their achievement counter.
                GameDataContainer.MadedReverceCount++;
                break;
            case EffectType.Rotate:
                GameDataContainer.MadedRotateCount++;
                break;
        }
    }

    protected override void SendLevelStatistic()
    {
        base.SendLevelStatistic();

        //если уровень начался реально, то отправляем GA и GAnalytics статистику
        if (IsLevelStarted)
        {
            // Sent only if the level really began. The last argument is DeathCount + 1.
            ServicesLocator.AnalyticService.LevelComplete("infinit_level", CurrentScore, DeathCount + 1);
        }
    }

    #region Tutorial Methods

    private void TryShowStepTutorial(TutorialAreaType tutorialType, PanelCharacterHandler tutorialPanel)
    {
        //если собирающий сердечки уровень
        if (tutorialType == TutorialAreaType.GatherHeartHolder)
        {
            // A heart-gathering panel is turned into a step-on-heart tutorial and written back to
            // the panel. The tutorial is then shown only when the hero is a HeartEaterHero, and
            // for other heroes nothing is shown.
            tutorialPanel.PanelInfo.TutorialAreaType = tutorialType = TutorialAreaType.StepOnHeart;
            if (!(PlayerCharacterHandler.hero is HeartEaterHero))
                return;
        }
        ShowStepTutorial(tutorialType, tutorialPanel);
    }

    private void ShowStepTutorial(TutorialAreaType tutorialType, PanelCharacterHandler tutorialPanel)
    {
        // Stops game time while the tutorial is open and restricts touch input to what the
        // tutorial type allows.
        GameTimeScale = Time.timeScale = 0;
        PlayerCharacterHandler.JoggingBall.DeactivateEyesSpringEffect();
        switch (tutorialType)
        {
            case TutorialAreaType.OnceStep:
                _characterControllHandler.CurrentTouchsControType = CharacterControllHandler.TouchsControlType.OnlyOne;
                break;
            case TutorialAreaType.DoubleStep:
                _characterControllHandler.CurrentTouchsControType = CharacterControllHandler.TouchsControlType.OnlyTwo;
                break;
            case TutorialAreaType.StepOnHeart:
                _characterControllHandler.CurrentTouchsControType = CharacterControllHandler.TouchsControlType.Lock;
                break;
            default:
                _characterControllHandler.CurrentTouchsControType = CharacterControllHandler.TouchsControlType.Full;
                break;
        }
        // The tutorial view opens 0.1 seconds later through the delays manager. Its close callback
        // restores time at normal speed.
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
            {
                _infinitGameHUDCanvas.ViewStepTutorial(tutorialType, () =>
                    {
                        GameTimeScale = 1f;
                        Time.timeScale = 1;

                        // Of the restrictions, only OnlyTwo is put back to Full when the tutorial
                        // closes.
                        if (_characterControllHandler.CurrentTouchsControType == CharacterControllHandler.TouchsControlType.OnlyTwo)
                            _characterControllHandler.CurrentTouchsControType = CharacterControllHandler.TouchsControlType.Full;

                        // Clearing the panel's type stops the same tutorial from showing again on
                        // a later step.
                        tutorialPanel.PanelInfo.TutorialAreaType = TutorialAreaType.None;
                    });
            }
        , 0.1f);
    }

    #endregion

    #region FB agents related
    /// <summary>
    /// Clears the old indicators first, so repeated calls do not pile up pointers or subscriptions.
    /// When the user is not logged in or there is no data, it stays subscribed to friend-list
    /// updates and runs again when the list arrives.
    /// </summary>
    protected void AddFbFriendIndicators()
    {
        ClearAllFbIndicators();

        var facebookService = ServicesLocator.FacebookService;
        facebookService.OnFriendsListUpdate += AddFbFriendIndicators;
        facebookService.OnUsersPhotoUpdate += RefreshIconsFbFriendIndicators;

        if (facebookService.IsLoggedIn && facebookService.User != null && facebookService.FriendsScores != null)
        {
            for (var i = 0; i < facebookService.FriendsScores.Count; i++)
            {
                var person = facebookService.FriendsScores[i];
                // The user's own entry, and friends at or below the user's score, get no pointer.
                if (person.ID != facebookService.User.ID && person.Score > facebookService.User.Score)
                {
                    var pp = _infinitGameHUDCanvas.AddPanelPointer();
                    pp.OnDelete += OnPoinerDeleted;
                    // Pointers start hidden; CheckVisibilityFbFriendIndicators decides when they
                    // appear.
                    pp.gameObject.SetActive(false);
                    friendsToBeat.Add(new ScoreToBeat(person, pp));
                }
            }

            RefreshPositionsFbFriendIndicators();
            CheckVisibilityFbFriendIndicators();
            // Once built, the list is no longer rebuilt on friend-list updates. Instead, pointers
            // still unplaced get another try each time a level block is about to be created.
            facebookService.OnFriendsListUpdate -= AddFbFriendIndicators;
            _gameFieldHandler.LevelPathHandler.EventBlockWillInstanted += RefreshPositionsFbFriendIndicators;
        }
    }
    /// <summary>
    /// Empties the list, removes every pointer from the HUD and detaches all three handlers.
    /// Detaching a handler that is not attached has no effect.
    /// </summary>
    protected void ClearAllFbIndicators()
    {
        friendsToBeat.Clear();
        _infinitGameHUDCanvas.ClearAllPointers();
        _gameFieldHandler.LevelPathHandler.EventBlockWillInstanted -= RefreshPositionsFbFriendIndicators;
        ServicesLocator.FacebookService.OnFriendsListUpdate -= AddFbFriendIndicators;
        ServicesLocator.FacebookService.OnUsersPhotoUpdate -= RefreshIconsFbFriendIndicators;
    }

    /// <summary>
    /// Keeps the list in step with the HUD when a pointer removes itself; an unknown pointer is
    /// ignored.
    /// </summary>
    protected void OnPoinerDeleted(PanelPointer pp)
    {
        var scoreInfo = friendsToBeat.Find((item) => item.Pointer == pp);
        if (scoreInfo != null)
        {
            friendsToBeat.Remove(scoreInfo);
        }
    }

    protected void RefreshIconsFbFriendIndicators()
    {
        for (var i = 0; i < friendsToBeat.Count; i++)
        {
            // Swaps in the friend's photo only for entries whose photo has loaded and whose
            // pointer has an image.
            if (friendsToBeat[i].User.Photo != null && friendsToBeat[i].Pointer.Image != null)
            {
                friendsToBeat[i].Pointer.Image.overrideSprite = friendsToBeat[i].User.PhotoSprite;
            }
        }
    }

    protected void CheckVisibilityFbFriendIndicators(int currentPanel = 0)
    {
        // Example: with a score of 30, a friend at 65 is 35 panels ahead and is shown, while a
        // friend at 75 is 45 ahead and stays hidden.
        const int minDistToShow = 40;
        // Values below 1 mean no panel was given, so the current score is used.
        if (currentPanel < 1)
        {
            currentPanel = CurrentScore;
        }
        foreach (var friend in friendsToBeat)
        {
            var doShow = friend.Score > CurrentScore && friend.Score - currentPanel < minDistToShow;
            if (friend.Pointer.gameObject.activeSelf != doShow)
            {
                // A switch from shown to hidden triggers the beaten message only once the friend's
                // score is reached, not when the friend simply falls outside the 40-panel range.
                if (!doShow && friend.Score <= CurrentScore) {
                    ShowFriendBeatenMessage(friend.User);
                }
                friend.Pointer.gameObject.SetActive(doShow);
            }

            // Visible pointers show how many steps remain to the friend's score.
            if (friend.Pointer.gameObject.activeSelf)
                friend.SetPointer(CurrentScore);
        }
    }

    private void ShowFriendBeatenMessage(FacebookPerson user) {
        _infinitGameHUDCanvas.ShowAnimatedMessage(string.Format(LocalizedText.FriendBeaten, user.Name));
    }

    /// <summary>
    /// The parameters match the block-instantiation event so the method can subscribe to it; their
    /// values are not used.
    /// </summary>
    protected void RefreshPositionsFbFriendIndicators(Vector2 unused = default(Vector2), LevelBlock unused_ = null)
    {
        var hideVector = Vector3.right * 20000f;
        for (var i = 0; i < friendsToBeat.Count; i++)
        {
            // Skips friends whose pointer is already on its real panel, and friends the player has
            // already passed.
            if (!friendsToBeat[i].isApproximatePos || friendsToBeat[i].Score < CurrentScore)
                continue;
            // Adding the offset turns the friend's score into the panel number that carries that
            // step count.
            var friendPanel = _gameFieldHandler.LevelPathHandler.GetPanelInfo(friendsToBeat[i].Score + _startPanelsOffset);
            if (friendPanel != null)
            {
                friendsToBeat[i].Pointer.TargetPosition = friendPanel.PanelInfo.GlobalPosition;
                // The pointer takes the panel's angle minus 90 degrees.
                friendsToBeat[i].Pointer.TagretAngle = friendPanel.PanelInfo.PanelAngle - 90;
                friendsToBeat[i].isApproximatePos = false;
            }
            else
            {
                // If that panel does not exist yet, the pointer is parked 20000 units to the
                // right. The entry stays approximate, so the next block creation tries again.
                friendsToBeat[i].Pointer.TargetPosition = hideVector;
            }
        }
    }

    #endregion FB agents related

    protected override void OnDestroy()
    {
        // Each pointer's delete handler is detached before the list and the HUD pointers are
        // cleared.
        for (var i = 0; i < friendsToBeat.Count; i++)
        {
            friendsToBeat[i].Pointer.OnDelete -= OnPoinerDeleted;
        }
        ClearAllFbIndicators();
        base.OnDestroy();
    }

    /// <summary>
    /// Pairs one friend with the pointer for that friend. isApproximatePos stays true until the
    /// pointer has been placed on the friend's real panel.
    /// </summary>
    protected class ScoreToBeat
    {
        public FacebookPerson User;
        public PanelPointer Pointer;
        public bool isApproximatePos = true;

        public ScoreToBeat(FacebookPerson user = null, PanelPointer pointer = null)
        {
            User = user;
            Pointer = pointer;
            if (User != null && Pointer != null)
            {
                // A new pointer starts out showing the friend's full score, because the player's
                // score defaults to 0.
                SetPointer();
                if (User.Photo != null)
                {
                    Pointer.Image.overrideSprite = User.PhotoSprite;
                }
            }
        }

        public void SetPointer(int playerCurrentScore = 0)
        {
            Pointer.Text = (Score - playerCurrentScore).ToString();
        }

        public int Score
        {
            // A pointer without a user counts as a score of 0.
            get { return User != null ? User.Score : 0; }
        }
    }

    #endregion
}
