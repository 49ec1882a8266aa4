/*
 * Shows a social panel that either prompts the player to log in, says they have no friends playing
 * or are the best among them, or shows one friend to compete with. RefreshView picks the view from
 * the social service's login state and friend scores, and calls SetAchivedScore, which scans the
 * friend list, picks a competitor and stores it through FillUser. That stored competitor is the
 * state RefreshView reads next, and OnShareButton shares about the same person. The panel
 * refreshes when enabled and again on each friend-list or user-data update from the service, until
 * it is disabled.
 */
using System;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI.PopUps;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI.PopUps
{
    public class UIFacebookPanel : AnimatedUiElement
    {
        /// <summary>
        /// SetState groups these states: Login, NoFriends and YouBest show the suggestion view,
        /// Beat and Beaten show the competition view, and Disable or Updating hide both.
        /// </summary>
        public enum ViewState
        {
            Disable, //Nothing to show.
            Login, // have not logged yet
            NoFriends, // user don't have any active friends in the game.
            Beat, // user competition exist. Show "beat your facebook friend etc"
            Beaten,
            YouBest, // user are the best of his friends.
            Updating
        }

        [SerializeField] private GameObject _suggestionView;
        [SerializeField]
        private Text _suggText;

        [SerializeField] private GameObject _competitionView;
        [SerializeField] private Text _userText;
        [SerializeField] private Text _userName;
        [SerializeField] private Image _userAvatar;
        [SerializeField] private GameObject _shareButton;
        [SerializeField] private Sprite _defaultAva;

        [SerializeField] private Animator _animator;

        private ViewState _currentState;

        /// <summary>
        /// Competitor picked by the last SetAchivedScore run, or the user itself when no friend
        /// qualifies; null before any run. RefreshView and OnShareButton both read it.
        /// </summary>
        private FacebookPerson _userCompetition;


        /// <summary>
        /// Set at the start of each SetAchivedScore run and cleared again when no comparison could
        /// be made, so RefreshView keeps retrying the comparison until one succeeds.
        /// </summary>
        private bool _rankUpdated;

        public void Awake()
        {
            if (_defaultAva != null && _userAvatar != null)
                _defaultAva = _userAvatar.overrideSprite;
        }

        /// <summary>
        /// Refreshes first so the panel is right at once, then subscribes; OnDisable removes the
        /// same handlers so a disabled panel stops reacting to service events.
        /// </summary>
        public void OnEnable()
        {
            RefreshView();
            ServicesLocator.FacebookService.OnFriendsListUpdate += this.RefreshView;
            ServicesLocator.FacebookService.OnUserDataUpdate += this.RefreshView;
        }
        public void OnDisable()
        {
            ServicesLocator.FacebookService.OnFriendsListUpdate -= this.RefreshView;
            ServicesLocator.FacebookService.OnUserDataUpdate -= this.RefreshView;
        }

        /// <summary>
        /// When the Animator is not initialized, for example on an inactive object, the animated
        /// hide is skipped and the callback runs at once, so callers are not left waiting.
        /// </summary>
        public override void Hide(Action onClosedCallback = null)
        {
            if(_animator.isInitialized)
                base.Hide(onClosedCallback);
            else
                onClosedCallback?.Invoke();
        }
        public override void Show(Action onOpenedCallback = null)
        {
            if (_animator.isInitialized)
                base.Show(onOpenedCallback);
            else
                onOpenedCallback?.Invoke();
        }

        public void RefreshView()
        {
            var service = ServicesLocator.FacebookService;
            // Without login support nothing is shown at all.
            if (!service.CanLogin)
            {
                SetState(ViewState.Disable);
                return;
            }

            if (service.IsLoggedIn)
            {
                if (!_rankUpdated)
                {
                    // A score of 0 builds the comparison from stored scores without submitting a
                    // new score.
                    SetAchivedScore(0);
                }

                if (_userCompetition != null)
                {
                    // A competitor other than the user means a friend is still ahead or was just
                    // passed; when the competitor is the user itself, or the user record is
                    // missing, the player is shown as the best.
                    if (service.User != null && service.User.ID != _userCompetition.ID)
                    {
                        SetState(ViewState.Beat);
                        return;
                    }

                    SetState(ViewState.YouBest);
                    _suggText.text = "Facebook01ZueId".Localize();
                    return;
                }
                else if (service.FriendsScores != null && service.FriendsScores.Count <= 1)
                {
                    SetState(ViewState.NoFriends);
                    _suggText.text = "Facebook02ZueId".Localize();
                    return;
                }
                else
                {
                    SetState(ViewState.Disable);
                }

                return;
            }

            SetState(ViewState.Login);
            _suggText.text = "Facebook03ZueId".Localize();
        }

        /// <summary>
        /// Submits a positive score, then compares the player against friends. best becomes the
        /// lowest friend score above the player's best, the next one to beat; beaten becomes the
        /// highest friend score above the stored user score but not above the best, the friend just
        /// passed. Example: stored score 100, saved best 150 and score 180 give bestScore 180; with
        /// friends at 120, 170, 200 and 250, best is the 200 friend and beaten the 170 friend, who
        /// is shown with the share button.
        /// </summary>
        public void SetAchivedScore(int score)
        {
            _rankUpdated = true;
            _userCompetition = null;
            _shareButton.SetActive(false);

            var service = ServicesLocator.FacebookService;

            int bestScore = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>()
                .InfiniteLevelBestScore;
            // userScore is the score the service holds for the user, read before RefreshScore
            // runs; the comparison below only runs when User is set.
            int userScore = service.User != null ? service.User.Score : bestScore;
            if (score > 0)
            {
                ServicesLocator.FacebookService.RefreshScore(score);
            }

            if (service.IsLoggedIn && service.User != null &&
                service.FriendsScores != null && service.FriendsScores.Count > 1)
            {
                FacebookPerson best = null;
                FacebookPerson beaten = null;

                // A new run can exceed the saved best, so the larger of the two is used.
                bestScore = Mathf.Max(bestScore, score);

                for (int i = 0; i < service.FriendsScores.Count; i++)
                {
                    var person = service.FriendsScores[i];
                    // The user's own entry in the list is skipped.
                    if (person.ID == service.User.ID)
                        continue;

                    if (person.Score > bestScore)
                    {
                        if (best == null || person.Score < best.Score)
                            best = person;
                    }

                    if (person.Score > userScore && person.Score <= bestScore)
                    {
                        if (beaten == null || person.Score > beaten.Score)
                            beaten = person;
                    }
                }

                // Priority: a just-passed friend, then the next friend to beat, then the user
                // alone, which RefreshView shows as YouBest.
                if (beaten != null)
                {
                    FillUser(beaten, "Facebook04ZueId".Localize());
                    _shareButton.SetActive(true);
                }
                else if (best != null)
                {
                    FillUser(best, "Facebook05ZueId".Localize());
                }
                else
                {
                    FillUser(service.User, "Facebook06ZueId".Localize());
                }

            }
            else _rankUpdated = false;
        }

        /// <summary>
        /// Stores the competitor and description even for null, which only sets the text and leaves
        /// name and avatar as they were. Without a photo the default avatar is used.
        /// </summary>
        public void FillUser(FacebookPerson user, string description = "")
        {
            _userCompetition = user;
            _userText.text = description;
            if (user == null)
                return;

            _userName.text = user.FullName;
            if (user.Photo != null)
            {
                _userAvatar.overrideSprite = user.PhotoSprite;
            }
            else
            {
                _userAvatar.overrideSprite = _defaultAva;
            }
        }

        /// <summary>
        /// Before login the button asks the enclosing MenuPopUpBase to start login; afterwards it
        /// opens the scores. With no such parent nothing happens.
        /// </summary>
        public void OnSuggestionButton()
        {
            if (!ServicesLocator.FacebookService.IsLoggedIn)
            {
                MenuPopUpBase popUp = gameObject.GetComponentInParent<MenuPopUpBase>();
                if (popUp != null)
                {
                    popUp.OnFacebookLoginButtonsClicked();
                }
            }
            else
            {
                OnOpenLeaderboard();
            }
        }

        public void OnOpenLeaderboard()
        {
            MenuPopUpBase popUp = GetComponentInParent<MenuPopUpBase>();
            if (popUp != null)
            {
                popUp.OnFacebookScoresClicked();
            }
        }

        public void OnInviteFriends()
        {
            ServicesLocator.FacebookService.InviteFriendsToApp();
        }

        /// <summary>
        /// Shares about whichever competitor the panel currently holds, which may be the user
        /// itself.
        /// </summary>
        public void OnShareButton()
        {
            if (_userCompetition != null)
            {
                ServicesLocator.FacebookService.ShareOnBeatUser(_userCompetition, 0);
            }
            else
            {
                Debug.Log("NO user for share");
            }
        }

        protected void SetState(ViewState view)
        {
            switch (view)
            {
                case ViewState.Login:
                case ViewState.NoFriends:
                case ViewState.YouBest:
                    _suggestionView.SetActive(true);
                    _competitionView.SetActive(false);
                    break;

                case ViewState.Beat:
                case ViewState.Beaten:
                    _competitionView.SetActive(true);
                    _suggestionView.SetActive(false);
                    break;

                default:
                    _competitionView.SetActive(false);
                    _suggestionView.SetActive(false);
                    break;
            }
        }

        protected override void PlayOpenAnimation()
        {
            _animator.SetBool("IsActive", true);
        }

        protected override void PlayCloseAnimation()
        {
            _animator.SetBool("IsActive", false);
        }

        protected override bool IsClosingAnimation()
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupClose");
        }

        /// <summary>
        /// Both the appear state and the idle state after it match here.
        /// </summary>
        protected override bool IsOpeningAnimation()
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupIdle") ||
                   _animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupAppear");
        }
    }
}
