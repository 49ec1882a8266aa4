/*
 * A button that opens the platform's achievements or leaderboard UI, chosen by Type. Awake picks
 * its sprite for iOS or for other builds. A click from a player flagged as a cheater shows a
 * not-available popup. If the user is already authenticated, the UI opens at once. Otherwise the
 * button raises its started event and asks the social service to authenticate. When that finishes,
 * it raises its completed event and then shows either the UI or an error popup.
 */
using System;
using Assets.Game.Scripts.Services;
using EvdeNex.NavigationController;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI
{
    public class GameCenterButtonBehaviour : MonoBehaviour
    {
        public enum AchievementsLeaderboardSelectorButtonType
        {
            Achievements,
            Leaderboard
        }
        
        public AchievementsLeaderboardSelectorButtonType Type;

        public Button ButtonScript;

        public Sprite ImageAndroid;

        public Sprite ImageIOs;

        public Image ImageScript;

        public event Action OnConnectionStartedEvent;

        public event Action OnConnectionCompletedEvent;

        public void Awake()
        {
            ButtonScript.onClick.AddListener(OnButtonClick);
            // Every build target other than iOS gets the Android sprite.
            ImageScript.sprite = Config.BuildTarget == Config.BuildTargetType.Ios ? ImageIOs : ImageAndroid;
        }

        public void OnButtonClick()
        {
            // The cheater check runs before any authentication, so flagged players never start a
            // sign-in from this button.
            if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater)
            {
                DontAvaliableAction();
                return;
            }

            if (ServicesLocator.SocialService.IsAuthenticated)
            {
                switch (Type)
                {
                    case AchievementsLeaderboardSelectorButtonType.Achievements:
                        ServicesLocator.SocialService.ShowAchievementsUi();
                        break;
                    case AchievementsLeaderboardSelectorButtonType.Leaderboard:
                        ServicesLocator.SocialService.ShowLeaderboardUi();
                        break;
                    default:
                        // This is reached only if Type holds a value outside the two enum members,
                        // for example one cast from an int.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                OnConnectionStartedEvent.SafeInvoke();
                // Passing force=true means a decline stored earlier by the loader does not skip
                // sign-in for this explicit click.
                ServicesLocator.SocialService.Authenticate(true, OnSocialDataLoaded);
            }
        }

        private void OnSocialDataLoaded()
        {
            // The completed event is raised before the success check, so listeners hear it on
            // failure too.
            OnConnectionCompletedEvent.SafeInvoke();
            if (ServicesLocator.SocialService.IsAuthenticated)
            {
                switch (Type)
                {
                    case AchievementsLeaderboardSelectorButtonType.Achievements:
                        ServicesLocator.SocialService.ShowAchievementsUi();
                        break;
                    case AchievementsLeaderboardSelectorButtonType.Leaderboard:
                        ServicesLocator.SocialService.ShowLeaderboardUi();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // On failure the user sees the connection error popup; its button closes it and
                // brings back the popup beneath.
                NavigationController.OpenOneButtonSimplePopUp(LocalizedText.SocialServiceConnectErrorId, () => NavigationController.CloseCurrentPopUp(), true);
            }
        }

        private static void DontAvaliableAction()
        {
            NavigationController.OpenOneButtonSimplePopUp(LocalizedText.NotAvailableId, () => NavigationController.CloseCurrentPopUp(), true);
        }
    }
}
