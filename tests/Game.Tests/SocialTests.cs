/*
 * Covers the platform game service (sign-in, the achievement and leaderboard views, reporting the
 * best score), the Facebook panel and friends' scoreboard, sharing and its once-a-session reward,
 * the more-games overlay, analytics sent to two providers, and the cheat flag. Many checks read
 * console text captured by Play.Output and look for the log lines the services write.
 * Local.SignIn, CZShare.SetNextShareCompleted and SetNextMoreAppsShown are called before the
 * action that needs their answer. The cheat flag test enters two runs by name on one shared data
 * folder, so a flag saved in the first run is read in the second.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.Services.Audio;
using Assets.Game.Scripts.UI.PopUps;
using CodeStage.AntiCheat.ObscuredTypes;
using CZPlugins;
using DaltavikGames.Unity;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class SocialTests
    {
        // The game's leaderboard id (SocialLoader).
        private const string Board = "YOUR_LEADERBOARD_ID";

        private static MainMenuPopUp Menu
        {
            // Reads the current popup at the moment of the call; the cast throws when another kind
            // of popup is current.
            get { return (MainMenuPopUp)NavigationController.CurrentPopup; }
        }

        #region Platform social

        [Fact]
        public void GameServiceButtonAsksForSignInAndShowsTheFailure()
        {
            if (Isolated.Enter()) return;
            Play.Boot();

            var output = Play.Output(() =>
            {
                OpenGameServiceView();
                Press(Menu, "AchievementsButton");
                Play.Until(() => Play.IsOpen(PopupType.OneButtonSimple), "the failure message");
            });

            // No one signed in, so authentication fails, the failure popup appears, and the
            // achievements view never opens.
            Assert.Contains("SocialLoader: Authenticate in social", output);
            Assert.False(ServicesLocator.SocialService.IsAuthenticated);
            Assert.Equal("Can't connect to the game service.", Message());
            Assert.DoesNotContain("Social: the achievements view", output);
            Press(NavigationController.CurrentPopup, "Button");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu again");
        }

        [Fact]
        public void SignedInPlayerGetsTheViewsAndTheLeaderboardBestAtSignIn()
        {
            if (Isolated.Enter()) return;
            // Signed in before boot with 150 on the board. The local best starts at 0, so boot
            // takes the board's 150.
            Local.SignIn("player", "Player", 150);
            Play.Boot();

            Assert.True(ServicesLocator.SocialService.IsAuthenticated);
            Assert.Equal(150, (int)Play.Session.InfiniteLevelBestScore);

            var output = Play.Output(() =>
            {
                OpenGameServiceView();
                Press(Menu, "AchievementsButton");
                Press(Menu, "LeaderboardButton");
            });
            Assert.Contains("Social: the achievements view", output);
            Assert.Contains("Social: the leaderboard view", output);
        }

        [Fact]
        public void SignInFromTheMenuReportsTheBetterLocalBest()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Play.Session.InfiniteLevelBestScore = 120;
            // The board holds 40 and the local best is 120. Signing in from the menu must post 120
            // and keep the local best at 120.
            Local.SignIn("player", "Player", 40);

            var output = Play.Output(() =>
            {
                OpenGameServiceView();
                Press(Menu, "LeaderboardButton");
            });

            Assert.True(ServicesLocator.SocialService.IsAuthenticated);
            Assert.Contains("Social: the leaderboard view", output);
            Assert.Equal(120, (int)Play.Session.InfiniteLevelBestScore);
            Assert.Equal(120, PlayerScoreOnTheBoard());
        }

        [Fact]
        public void ANewBestIsReportedToTheLeaderboard()
        {
            if (Isolated.Enter()) return;
            Local.SignIn("player", "Player");
            Play.Boot();
            Round.PastTutorial();
            Round.Start();

            // A usual panel and then a dead one end the round with a score above zero, and that
            // new best must match the board entry.
            Round.StepOnto(PanelType.Usual);
            Round.StepOnto(PanelType.Dead);

            Play.Until(() => Play.IsOpen(PopupType.InfinitGameOver), "the game over");
            Assert.True(Play.Session.InfiniteLevelBestScore > 0);
            Assert.Equal((int)Play.Session.InfiniteLevelBestScore, PlayerScoreOnTheBoard());
        }

        #endregion

        #region Facebook

        [Fact]
        public void FacebookLoginEndsCancelledAndTheMenuStaysLoggedOut()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var panel = Menu.GetComponentInChildren<UIFacebookPanel>(true);
            Assert.Equal("Log in with Facebook to compete with your friends!", PanelText(panel, "_suggText"));

            var output = Play.Output(() =>
            {
                Press(panel, "SuggestionView");
                Play.For(0.2f);
            });

            // The login ends cancelled, so the panel keeps its suggestion view and its text.
            Assert.Contains("User cancelled login", output);
            Assert.False(ServicesLocator.FacebookService.IsLoggedIn);
            Assert.True(Child(panel, "SuggestionView").activeSelf);
            Assert.False(Child(panel, "CompetitionView").activeSelf);
            Assert.Equal("Log in with Facebook to compete with your friends!", PanelText(panel, "_suggText"));
        }

        [Fact]
        public void FacebookFriendsBoardSharesInvitesAndLogsOut()
        {
            if (Isolated.Enter()) return;
            var me = Person("me", "Ann Player", 55);
            // Twelve friends scored 10, 20 … 120, and the player has 55.
            var friends = Enumerable.Range(1, 12).Select(i => Person("f" + i, "Friend" + i + " Smith", i * 10)).ToArray();
            FB.SetSignedInUser(me, friends);
            Play.Boot();
            var service = ServicesLocator.FacebookService;
            Play.Until(() => service.User != null && service.FriendsScores != null, "the profile and the friends' scores");

            Assert.Equal("Ann Player", service.User.FullName);
            Assert.Equal(55, (int)Play.Session.InfiniteLevelBestScore);
            var panel = Menu.GetComponentInChildren<UIFacebookPanel>(true);
            Assert.True(Child(panel, "CompetitionView").activeSelf);
            // The friend to beat is the lowest score above 55, which is Friend6 at 60.
            Assert.Equal("Friend6 Smith", PanelText(panel, "_userName"));
            Assert.Equal("Next to beat", PanelText(panel, "_userText"));

            Press(panel, "CompetitionView");
            Play.Until(() => Play.IsOpen(PopupType.Scoreboard), "the friends' leaderboard");
            var board = NavigationController.CurrentPopup;
            var rows = board.GetComponentsInChildren<UIScoresRow>();
            // Ten rows in descending order: 120 down to 60, then the player's 55, then 50 and 40,
            // so friends at 10 to 30 are left out. Row 0 shows only the first name, and row 8 is
            // Friend5 at 50, below the player.
            Assert.Equal(new[] { 120, 110, 100, 90, 80, 70, 60, 55, 50, 40 }, rows.Select(r => r.User.Score));
            Assert.Equal("Friend12", rows[0].Name);
            Assert.Equal("To beat: 120", rows[0].Score);
            Assert.False(rows[0].Clickable);
            Assert.True(rows[8].Clickable);

            var output = Play.Output(() =>
            {
                // Pressing a friend the player has beaten shares a link. The invite sends an app
                // request and an InviteFriends analytics event.
                rows[8].GetComponent<Button>().onClick.Invoke();
                Press(board, "InviteButton");
                Play.For(0.2f);
            });
            Assert.Contains("FB.ShareLink https://developers.facebook.com/ \"I beat my friend!\"", output);
            Assert.Contains("FB.AppRequest \"Come and play with me!\"", output);
            Assert.Contains("Daltavik: event InviteFriends", output);

            Press(board, "LogoutButton");
            Play.Until(() => !Play.IsOpen(PopupType.Scoreboard), "the leaderboard to close");
            // Logging out closes the board and clears both the user and the friends' scores.
            Assert.False(service.IsLoggedIn);
            Assert.Null(service.User);
            Assert.Null(service.FriendsScores);
        }

        [Fact]
        public void FacebookPanelWithoutFriendsSuggestsInvitingAndOpensTheBoard()
        {
            if (Isolated.Enter()) return;
            // Only the player is passed, with no friends, so the panel suggests inviting them.
            FB.SetSignedInUser(Person("me", "Ann Player", 30));
            Play.Boot();
            var panel = Menu.GetComponentInChildren<UIFacebookPanel>(true);
            Play.Until(() => ServicesLocator.FacebookService.FriendsScores != null, "the friends' scores");

            Assert.True(Child(panel, "SuggestionView").activeSelf);
            Assert.Equal("Invite your friends and compete with them!", PanelText(panel, "_suggText"));

            Press(panel, "SuggestionView");
            Play.Until(() => Play.IsOpen(PopupType.Scoreboard), "the friends' leaderboard");
            // The board opens with the player's row alone, showing the first name only.
            Assert.Equal("Ann", NavigationController.CurrentPopup.GetComponentInChildren<UIScoresRow>().Name);
        }

        // Regression: the user's score was set to the local best before RefreshScore compared the two.
        [Fact]
        public void BetterLocalBestIsPostedToFacebookAtLogin()
        {
            if (Isolated.Enter()) return;
            var me = Person("me", "Ann Player", 50);
            FB.SetSignedInUser(me, Person("f1", "Bob Friend", 80));
            FB.LogOut();
            Play.Boot();
            // The better local best is set after boot, while Facebook still holds 50, so the login
            // has to post it.
            Play.Session.InfiniteLevelBestScore = 120;

            Press(Menu.GetComponentInChildren<UIFacebookPanel>(true), "SuggestionView");

            // The wait ends only when the player's Facebook score becomes 120.
            Play.Until(() => me.Score == 120, "the better best posted to Facebook", 3f);
            Assert.Equal(120, ServicesLocator.FacebookService.User.Score);
            Assert.Equal(120, (int)Play.Session.InfiniteLevelBestScore);
        }

        #endregion

        #region Sharing

        [Fact]
        public void ShareScreenShowsTheBestScoreAndTheSheetClosesWithNothingShared()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Play.Session.InfiniteLevelBestScore = 42;
            // Lives are recorded so the check can show that a share sheet closed with nothing
            // shared pays nothing.
            int lives = Play.Session.LivesNumber;

            var output = Play.Output(() =>
            {
                Press(Menu, "ShareButton");
                Play.Until(() => Play.IsOpen(PopupType.ShareScreen), "the share screen");
                Assert.Equal("My best score is 42 steps! Can you beat it?", NavigationController.CurrentPopup.GetComponentInChildren<CLabel>(true).Text);
                Play.Until(() => !Play.IsOpen(PopupType.ShareScreen), "the share screen to close");
            });

            Assert.Contains("CZShare: share sheet with \"My best score is 42 steps! Can you beat it?\"", output);
            Assert.Contains("nothing shared", output);
            Assert.Equal(lives, (int)Play.Session.LivesNumber);
            // Nothing was shared, so no SocialShare analytics event is sent.
            Assert.DoesNotContain("SocialShare", output);
        }

        [Fact]
        public void ShareRewardIsGivenOnceASessionForACompletedOfferedShare()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            Round.StepOnto(PanelType.Dead);
            Play.Until(() => Play.IsOpen(PopupType.InfinitGameOver), "the game over");
            // A new best: the game over offers the reward share.
            Assert.True(GameSceneHandler.IsRewardedShare);
            int lives = Play.Session.LivesNumber;

            // Null closes the sheet with nothing shared, so lives do not change.
            Share(null);
            Assert.Equal(lives, (int)Play.Session.LivesNumber);

            // A completed share pays 2 lives, records the share date as now (within a minute), and
            // sends SocialShare.
            var output = Play.Output(() => Share("com.facebook.katana"));
            Assert.Equal(lives + 2, (int)Play.Session.LivesNumber);
            Assert.True((DateTime.UtcNow - Play.Data.LastRewardShareDate).TotalMinutes < 1);
            Assert.Contains("Daltavik: event SocialShare", output);

            // A second completed share in the same session pays nothing, so lives stay at the
            // earlier total plus 2.
            Share("com.twitter.android");
            Assert.Equal(lives + 2, (int)Play.Session.LivesNumber);
        }

        [Fact]
        public void CompletedShareWithoutTheOfferGivesNoReward()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // At the menu, with no game over, no reward share is offered, so a completed share is
            // logged but pays nothing.
            Assert.False(GameSceneHandler.IsRewardedShare);
            int lives = Play.Session.LivesNumber;

            var output = Play.Output(() => Share("com.facebook.katana"));

            Assert.Contains("shared through com.facebook.katana", output);
            Assert.Equal(lives, (int)Play.Session.LivesNumber);
        }

        [Fact]
        public void ShareOfflineShowsTheConnectionError()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // Reachability is set to NotReachable before the press, so sharing stops at the
            // connection error.
            Application.internetReachability = NetworkReachability.NotReachable;

            Press(Menu, "ShareButton");

            Play.Until(() => Play.IsOpen(PopupType.OneButtonSimple), "the error message");
            Assert.Equal("No internet connection.", Message());
            Press(NavigationController.CurrentPopup, "Button");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu again");
        }

        #endregion

        #region More games, analytics

        [Fact]
        public void MoreGamesButtonAsksTheServiceWhichHasNothingToShow()
        {
            if (Isolated.Enter()) return;
            Play.Boot();

            var output = Play.Output(() =>
            {
                Press(Menu, "MoreGamesButton");
                Play.For(0.2f);
            });

            // No shown overlay was requested, so the service reports that nothing is available and
            // never starts showing.
            Assert.Contains("Daltavik: event requestMoreApps", output);
            Assert.Contains("DaltavikMoreGamesService: InstanceOnOnAdNotAvailable", output);
            Assert.False(ServicesLocator.MoreGamesService.IsShoving);
        }

        // Regression: the opened and closed events were never raised.
        [Fact]
        public void GameKnowsWhileTheMoreGamesOverlayIsUp()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var audio = (AudioToolkitService)ServicesLocator.AudioService;
            Daltavik.SetNextMoreAppsShown(true);

            Press(Menu, "MoreGamesButton");

            Play.Until(() => ServicesLocator.MoreGamesService.IsShoving, "the more-games overlay", 2f);
            // While the overlay is up, mute requests stand at 2, and they drop back to 0 once it
            // closes.
            Assert.Equal(2, audio.MuteAudioRequests);
            Play.Until(() => !ServicesLocator.MoreGamesService.IsShoving, "the overlay to close", 2f);
            Assert.Equal(0, audio.MuteAudioRequests);
        }

        [Fact]
        public void EveryAnalyticsEventReachesBothProviders()
        {
            if (Isolated.Enter()) return;
            // The boot's output is checked on its own for the start event from each provider.
            var boot = Play.Output(() => Play.Boot());
            Assert.Contains("Daltavik: event ApplicationStarted", boot);
            Assert.Contains("GoogleAnalyticsV4: event ApplicationState Started", boot);

            var analytics = ServicesLocator.AnalyticService;
            var output = Play.Output(() =>
            {
                analytics.IapPurchased("lives_pack_10", "t1", DateTime.UtcNow, 0.99, "USD");
                analytics.IapRestored("shaman_character", "t0", DateTime.UtcNow);
                analytics.IapFailed("lives_pack_30", "cancelled");
                analytics.HeartNumberChanged(5, 2);
                analytics.MilestoneAchieved("achievement_steps");
                analytics.LevelStart("infinit");
                analytics.LevelComplete("infinit", 12, 1);
                analytics.PlayerDies("infinit");
                analytics.TutorialCompleted("TapOrTwo");
                analytics.SocialShare();
                analytics.InviteFriends();
                analytics.ShowVideoRequested();
            });

            var lines = output.Split('\n');
            // Twelve calls are made, so each provider must log exactly twelve event lines, counted
            // by prefix.
            Assert.Equal(12, lines.Count(l => l.StartsWith("Daltavik: event ")));
            Assert.Equal(12, lines.Count(l => l.StartsWith("GoogleAnalyticsV4: event ")));
            Assert.Contains("Daltavik: event walletUpdate 5, 2, 0, Hearts, 0", output);
            Assert.Contains("GoogleAnalyticsV4: event Social Invite", output);
        }

        #endregion

        #region Cheat flag

        // Two starts of the app on the same saved data: the flag is set in the first and kept in the second.
        [Fact]
        public void CheatFlagIsSavedAndTurnsOffTheSocialFeatures()
        {
            Play.SharedDataFolder = Play.NewDataFolder();
            Isolated.Enter(nameof(CheaterIsFlagged));
            Isolated.Enter(nameof(CheaterStartsAgain));
        }

        private static void CheaterIsFlagged()
        {
            Local.SignIn("player", "Player");
            Play.Boot(Play.SharedDataFolder);
            Assert.True(ServicesLocator.SocialService.IsAuthenticated);

            // The tamper leaves the hidden value intact, so lives still read 3, not the decoy's
            // 99, and the cheat flag is set afterwards.
            TamperLivesDecoy();
            Assert.Equal(3, (int)Play.Session.LivesNumber);

            Assert.True(Play.Data.IsCheater);
            Play.Frame();
            // A flagged player gets the not-available message from the game service button.
            Press(Menu, "GameCenterButton");
            Play.Until(() => Play.IsOpen(PopupType.OneButtonSimple), "the not-available message");
            Assert.Equal("Not available.", Message());
            Engine.Shutdown();
        }

        private static void CheaterStartsAgain()
        {
            // The board now holds 300, but the flag saved in the first run keeps the service
            // unauthenticated and the best at 0.
            Local.SignIn("player", "Player", 300);
            Play.Boot(Play.SharedDataFolder);

            Assert.True(Play.Data.IsCheater);
            Assert.False(ServicesLocator.SocialService.IsAuthenticated);
            Assert.Equal(0, (int)Play.Session.InfiniteLevelBestScore);

            // Sharing is refused too while the flag is set.
            Press(Menu, "ShareButton");
            Play.Until(() => Play.IsOpen(PopupType.OneButtonSimple), "the not-available message");
            Assert.Equal("Not available.", Message());
        }

        #endregion

        #region Helpers

        private static FB.TestPerson Person(string id, string name, long score)
        {
            return new FB.TestPerson { Id = id, Name = name, Score = score };
        }

        private static void Press(Component root, string name)
        {
            // Inactive buttons are included, and First throws when no button has the name.
            root.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == name).onClick.Invoke();
        }

        private static GameObject Child(Component root, string name)
        {
            // Searching Transform components finds any named GameObject, including ones with no
            // Button.
            return root.GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == name).gameObject;
        }

        // A text of the panel that its description leaves to a placeholder named after the field.
        private static string PanelText(UIFacebookPanel panel, string field)
        {
            return Child(panel, field).GetComponent<Text>().text;
        }

        private static string Message()
        {
            // Reads the first label in the current popup; for the one-button popups checked here,
            // that label is the message.
            return NavigationController.CurrentPopup.GetComponentInChildren<CLabel>(true).Text;
        }

        // The menu's game service button, then the view with the achievements and leaderboard buttons.
        private static void OpenGameServiceView()
        {
            var menu = Menu;
            Play.Frame();
            Press(menu, "GameCenterButton");
            // The view is ready only when both the menu state and the view object say so.
            Play.Until(() => menu.MenuState == MenuPopUpBase.MenuStates.GameCenter && Child(menu, "GameCenterView").activeInHierarchy, "the game service view");
            Play.For(0.5f);
        }

        // The open menu's share button, the share sheet (completed through the activity, or closed with nothing shared
        // when null), and back to that menu.
        private static void Share(string completedThrough)
        {
            // The menu is kept so the last wait can check that its popup type is open again.
            var menu = NavigationController.CurrentPopup;
            CZShare.SetNextShareCompleted(completedThrough);
            Play.Frame();
            Press(menu, "ShareButton");
            Play.Until(() => Play.IsOpen(PopupType.ShareScreen), "the share screen");
            Play.Until(() => Play.IsOpen(menu.PopupType), "the menu again");
        }

        private static long PlayerScoreOnTheBoard()
        {
            long score = -1;
            // The score starts at -1 and changes only inside the LoadScores callback, so a return
            // of -1 means the callback had not run. Single throws unless the local user appears
            // exactly once.
            Social.LoadScores(Board, scores => score = scores.Single(s => s.userID == Social.localUser.id).value);
            return score;
        }

        // A memory editor's change: the plain decoy copy of the saved lives no longer matches the hidden value.
        private static void TamperLivesDecoy()
        {
            const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            // The session field holds a wrapper whose _value field is the ObscuredInt.
            object variable = typeof(GameSessionDataContainer).GetField("_livesNumber", Private).GetValue(Play.Session);
            FieldInfo valueField = variable.GetType().GetField("_value", Private);
            // ObscuredInt is a struct, so GetValue returns a boxed copy. The decoy is changed on
            // that box and the box is written back, otherwise the change would be lost.
            object lives = valueField.GetValue(variable);
            typeof(ObscuredInt).GetField("_decoy", Private).SetValue(lives, 99);
            valueField.SetValue(variable, lives);
        }

        #endregion
    }
}
