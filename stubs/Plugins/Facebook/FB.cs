// Stands in for the Facebook SDK's FB (namespace Facebook.Unity): a sign-in stand-in answering on the next frame.
// Init succeeds; nobody is logged in; a login ends cancelled; Graph calls end with an error; share and app requests
// end cancelled. Only a test's own call, SetSignedInUser, sets a signed-in user (with every permission) and friends
// with scores; then logins succeed and the Graph paths CzFacebookService asks (/me, /<id>, /<id>/picture,
// /<app id> or /app with scores, best first up to a scores.limit(N), /me/friends, /me/scores GET and POST) are answered
// from that data in the Graph's dictionary shapes. Leaves out everything else in the SDK (FB.Mobile, app links, app
// events, canvas).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>
        /// A person of the test data: id, name and score.
        /// </summary>
        public class TestPerson
        {
            public string Id;
            public string Name;
            public long Score;
        }

        private static readonly string[] AllPermissions = { "public_profile", "email", "user_friends", "publish_actions" };
        private static TestPerson _user;
        private static List<TestPerson> _friends = new List<TestPerson>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static string AppId
        {
            get { return "app"; }
        }

        /// <summary>
        /// For tests only: sets the user who is signed in (null: nobody) and the user's friends.
        /// </summary>
        public static void SetSignedInUser(TestPerson user, params TestPerson[] friends)
        {
            _user = user;
            _friends = friends.ToList();
            IsLoggedIn = user != null;
            AccessToken.CurrentAccessToken = user != null ? new AccessToken(AllPermissions) : null;
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            PluginCallbacks.NextFrame(() => onInitComplete());
        }

        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(callback);
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            Debug.Log("FB.API " + method + " " + query);
            FacebookResult result = IsLoggedIn ? AnswerGraph(query, method, formData) : null;
            Answer(callback, result ?? new FacebookResult { Error = "Graph request failed: not signed in", RawResult = "" });
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Debug.Log("FB.ShareLink " + contentURL + " \"" + contentTitle + "\" (stand-in: cancelled)");
            Answer(callback, new FacebookResult { Cancelled = true, RawResult = "" });
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Debug.Log("FB.AppRequest \"" + message + "\" (stand-in: cancelled)");
            Answer(callback, new FacebookResult { Cancelled = true, RawResult = "" });
        }

        private static void LogIn(FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = _user != null;
            AccessToken.CurrentAccessToken = IsLoggedIn ? new AccessToken(AllPermissions) : null;
            Debug.Log("FB login " + (IsLoggedIn ? "as " + _user.Name : "(stand-in: cancelled)"));
            Answer(callback, new FacebookResult { Cancelled = !IsLoggedIn, RawResult = "" });
        }

        private static void Answer<T>(FacebookDelegate<T> callback, FacebookResult result) where T : IResult
        {
            if (callback != null)
            {
                PluginCallbacks.NextFrame(() => callback((T)(IResult)result));
            }
        }

        /// <summary>
        /// The answer to a Graph query from the test data, or null (an error) for a path it doesn't know.
        /// </summary>
        private static FacebookResult AnswerGraph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            string path = query.Split('?')[0].Trim('/');
            string[] parts = path.Split('/');
            TestPerson person = parts[0] == "me" ? _user : Everyone().FirstOrDefault(p => p.Id == parts[0]);
            bool isApp = parts[0] == AppId;
            string edge = parts.Length > 1 ? parts[1] : "";
            if (method == HttpMethod.POST && parts[0] == "me" && edge == "scores" && formData != null && formData.ContainsKey("score"))
            {
                _user.Score = long.Parse(formData["score"]);
                return Result(new Dictionary<string, object> { { "success", true } });
            }
            if (edge == "picture" && person != null)
            {
                return new FacebookResult { Texture = new Texture2D(1, 1, TextureFormat.RGB24, false), RawResult = "picture of " + person.Id };
            }
            if ((isApp && (edge == "" || edge == "scores")) || (person != null && edge == "scores"))
            {
                Match limit = Regex.Match(query + (formData != null && formData.ContainsKey("fields") ? formData["fields"] : ""), @"scores\.limit\((\d+)\)");
                int count = limit.Success ? int.Parse(limit.Groups[1].Value) : int.MaxValue;
                List<object> scores = Everyone().OrderByDescending(p => p.Score).Take(count).Select(ScoreEntry).ToList<object>();
                return Result(edge == "" ? new Dictionary<string, object> { { "id", AppId }, { "scores", Data(scores) } } : Data(scores));
            }
            if (person != null && edge == "friends")
            {
                return Result(Data(_friends.Select(Profile).ToList<object>()));
            }
            if (person != null && edge == "")
            {
                Dictionary<string, object> profile = Profile(person);
                profile["scores"] = Data(new List<object> { ScoreEntry(person) });
                return Result(profile);
            }
            return null;
        }

        private static IEnumerable<TestPerson> Everyone()
        {
            return new[] { _user }.Concat(_friends);
        }

        private static Dictionary<string, object> Profile(TestPerson person)
        {
            return new Dictionary<string, object>
            {
                { "id", person.Id }, { "name", person.Name }, { "first_name", person.Name.Split(' ')[0] },
                { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "https://graph.invalid/" + person.Id } } } } }
            };
        }

        private static object ScoreEntry(TestPerson person)
        {
            return new Dictionary<string, object> { { "score", person.Score }, { "user", Profile(person) } };
        }

        private static Dictionary<string, object> Data(List<object> items)
        {
            return new Dictionary<string, object> { { "data", items } };
        }

        private static FacebookResult Result(Dictionary<string, object> dictionary)
        {
            return new FacebookResult { ResultDictionary = dictionary, RawResult = JsonConvert.SerializeObject(dictionary) };
        }
    }
}
