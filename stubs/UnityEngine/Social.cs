// Stands in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms and its Impl and GameCenter
// parts) in the Unity 5 form. The default platform, Local, is a plain sign-in stand-in: authentication fails until a
// caller's own Local.SignIn(id, userName), optionally with a score the user already has on every leaderboard; once signed
// in it keeps the scores and achievement progress it is given and answers them back. The achievements and leaderboard
// views only print. Leaves out friends, user images, leaderboard filters and any native UI.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            // Always falls back to Local, whereas Unity picks Game Center as the default platform
            // on iOS.
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Active.LoadAchievementDescriptions(callback); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
        public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
        void LoadScores(ILeaderboard board, Action<bool> callback);
        bool GetLoading(ILeaderboard board);
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        void ReportProgress(Action<bool> callback);
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        string userID { get; }
        void ReportScore(Action<bool> callback);
    }

    // The default platform (see the file's top comment). Callbacks run at once.
    public class Local : ISocialPlatform
    {
        private static UserProfile _signInUser;
        private static long? _signInUserScore;

        private readonly LocalUser _localUser = new LocalUser();
        // The account's progress, kept by the platform across platform objects (a new start answers it back).
        private static readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
        private readonly List<Score> _scores = new List<Score>();

        // Lets the next Authenticate succeed as this user, who has leaderboardScore on every board until one is reported
        // (no score when null); a null id makes it fail again.
        public static void SignIn(string id, string userName, long? leaderboardScore = null)
        {
            _signInUser = id == null ? null : new UserProfile(userName, id);
            _signInUserScore = leaderboardScore;
        }

        public ILocalUser localUser { get { return _localUser; } }

        /// <summary>
        /// Unity's own Local platform authenticates at once with a built-in test user; here it
        /// succeeds only after Local.SignIn has set a user, and the ILocalUser argument is ignored
        /// in favour of this platform's own local user.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            if (_signInUser != null)
            {
                _localUser.SignIn(_signInUser.userName, _signInUser.id);
            }
            Call(callback, _signInUser != null);
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            // A real platform answers profiles for any ids it knows; here only the signed-in
            // user's own id comes back, and every other id, or every id before sign-in, is dropped
            // from the array.
            var known = userIDs.Where(id => _localUser.authenticated && id == _localUser.id);
            Call(callback, known.Select(id => (IUserProfile)new UserProfile(_localUser.userName, id)).ToArray());
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_localUser.authenticated)
            {
                _progress[achievementID] = progress;
            }
            Call(callback, _localUser.authenticated);
        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            Call(callback, new IAchievementDescription[0]);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var list = _progress.Select(p => (IAchievement)new Achievement { id = p.Key, percentCompleted = p.Value });
            Call(callback, list.ToArray());
        }

        public IAchievement CreateAchievement() { return new Achievement(); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (_localUser.authenticated)
            {
                _scores.RemoveAll(s => s.leaderboardID == board && s.userID == _localUser.id);
                _scores.Add(new Score(board, score, _localUser.id));
            }
            Call(callback, _localUser.authenticated);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            Call(callback, BoardScores(leaderboardID));
        }

        public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public void ShowAchievementsUI()
        {
            Debug.Log("Social: the achievements view (stand-in: no native UI)");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Social: the leaderboard view (stand-in: no native UI)");
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            Call(callback, _localUser.authenticated);
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            var leaderboard = board as Leaderboard;
            if (leaderboard != null && _localUser.authenticated)
            {
                leaderboard.SetScores(BoardScores(board.id));
            }
            Call(callback, leaderboard != null && _localUser.authenticated);
        }

        public bool GetLoading(ILeaderboard board) { return false; }

        // The board's scores, with the signed-in user's score from SignIn while the user has reported none there.
        private IScore[] BoardScores(string board)
        {
            if (_signInUserScore.HasValue && _localUser.authenticated && !_scores.Any(s => s.leaderboardID == board && s.userID == _localUser.id))
            {
                _scores.Add(new Score(board, _signInUserScore.Value, _localUser.id));
            }
            return _scores.Where(s => s.leaderboardID == board).Cast<IScore>().ToArray();
        }

        private static void Call<T>(Action<T> callback, T value)
        {
            if (callback != null)
            {
                callback(value);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        public UserProfile(string userName, string id)
        {
            this.userName = userName;
            this.id = id;
        }

        public string userName { get; protected set; }
        public string id { get; protected set; }
    }

    public class LocalUser : UserProfile, ILocalUser
    {
        public LocalUser() : base("", "")
        {
        }

        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback) { Social.Active.Authenticate(this, callback); }

        public void SignIn(string userName, string id)
        {
            this.userName = userName;
            this.id = id;
            authenticated = true;
        }
    }

    public class Achievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100.0; } }

        public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
    }

    public class Leaderboard : ILeaderboard
    {
        public Leaderboard()
        {
            scores = new IScore[0];
        }

        public string id { get; set; }
        public IScore[] scores { get; private set; }

        public void SetScores(IScore[] newScores) { scores = newScores; }

        public void LoadScores(Action<bool> callback) { Social.Active.LoadScores(this, callback); }
    }

    public class Score : IScore
    {
        public Score(string leaderboardID, long value, string userID)
        {
            this.leaderboardID = leaderboardID;
            this.value = value;
            this.userID = userID;
        }

        public string leaderboardID { get; set; }
        public long value { get; set; }
        public string userID { get; private set; }

        public void ReportScore(Action<bool> callback) { Social.ReportScore(value, leaderboardID, callback); }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        /// <summary>
        /// Does nothing here; on iOS Unity's version turns the system banner shown when an
        /// achievement completes on or off.
        /// </summary>
        public static void ShowDefaultAchievementCompletionBanner(bool value)
        {
        }
    }
}
