/*
 * Connects the game to the Facebook SDK: it logs the player in, loads their profile and the app's
 * score table, posts improved scores and raises events when login, profile, photos or the table
 * change. The constructor starts SDK initialization, and both OnInitComplete and Login lead to
 * OnAuthCallback, which requests the profile and the scores. Their asynchronous replies land in
 * OnProfileDataRecive and OnScoresRecive. These build FacebookPerson objects into the shared _user
 * and _friendsScores, re-sort the table by descending score, put the player into it and request
 * photos. Logout clears that state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;
using System.Linq;
using UnityEngine;
using Assets.Game.Scripts.Services;


/// <summary>
/// Facebook service without additional ineternal logins into game server
/// </summary>
public class CzFacebookService : IFacebookService
{    
    /// <summary>
    /// The signed-in player, built from the latest profile reply; null until that reply arrives and
    /// again after Logout.
    /// </summary>
    private FacebookPerson _user;
    /// <summary>
    /// Score table from the latest scores reply plus the player; null until the first reply and
    /// again after Logout.
    /// </summary>
    private List<FacebookPerson> _friendsScores;
    /// <summary>
    /// Time of the last score fetch; DateTime.MinValue makes the next RefreshFriendsScores fetch
    /// without the five-minute wait.
    /// </summary>
    private DateTime _scoresLastUpdate = DateTime.MinValue;

    public CzFacebookService ()
    {
        // When the SDK is already initialized, only ActivateApp runs and OnInitComplete is not
        // called, so nothing is fetched from here in that case.
        if (!FB.IsInitialized) 
        {
			// Initialize the Facebook SDK
			FB.Init(OnInitComplete, OnHideUnity);
		} 
		else 
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
    }

    #region IFacebookService implementations

    /// <summary>
    /// Occurs when on login state update.
    /// </summary>
    public event Action OnLoginStateUpdate;

    /// <summary>
    /// Occurs when on user data update.
    /// </summary>
    public event Action OnUserDataUpdate;

    /// <summary>
    /// Occurs when on users photo update.
    /// </summary>
    public event Action OnUsersPhotoUpdate;

    /// <summary>
    /// Occurs when on friends list update.
    /// </summary>
    public event Action OnFriendsListUpdate;

    /// <summary>
    /// Logins.
    /// </summary>
    public void Login()
    {
        if (!FB.IsLoggedIn)
        {
            // Asks only for read permissions, and only when no session exists; the reply goes to
            // OnAuthCallback, which also runs when the player cancels.
            FB.LogInWithReadPermissions(new[] { "public_profile", "email", "user_friends" }, OnAuthCallback);
        }
    }

    public void Logout()
    {
        Debug.Log("LOGOUT Facebook");
        // Does nothing without a session. Clearing the cached player, table and timestamp makes a
        // later login fetch everything afresh, and both events fire so listeners see the
        // signed-out state.
        if (FB.IsLoggedIn)
        {
            FB.LogOut();

            _user = null;
            _scoresLastUpdate = DateTime.MinValue;

            _friendsScores = null;

            if (OnLoginStateUpdate != null)
            {
                OnLoginStateUpdate();
            }
            
            if(OnUserDataUpdate != null)
            {
                OnUserDataUpdate();
            }
        }
    }

    public void LoginForPublish()
    {
        Debug.Log("Ask for publish_actions");
        // Requests publish_actions only when signed in and not already granted; the reply only
        // goes to HandleResult, so calling this from OnAuthCallback does not loop back there.
        if(FB.IsLoggedIn)
        {
            if (!AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                FB.LogInWithPublishPermissions(new[] { "publish_actions" }, HandleResult);
            }
            else
            {
                Debug.Log("Already have permissions");
            }
        }
    }

    protected void PostScore(int score)
    {
        if(FB.IsLoggedIn)
        {
            // Without publish_actions the score is dropped after a log line and is not retried.
            if(AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                FB.API("/me/scores", HttpMethod.POST, HandleResult
                       , new Dictionary<string, string>() { { "score", score.ToString() }});
            }
            else
            {
                Debug.Log("* You haven't permissions to post your score");
            }
        }
    }

    public void ShareOnBeatUser(FacebookPerson user, int score = 0)
    {
        // Shares a fixed link and image with localized title and description while signed in; the
        // outcome is only logged.
        if (IsLoggedIn)
        {
            FB.ShareLink(
                new Uri("https://developers.facebook.com/"),
                "Facebook10ZueId".Localize(),
                "Facebook11ZueId".Localize(),
                new Uri("http://i.imgur.com/j4M7vCO.jpg"),
                HandleResult
            );
        }
    }

    public void InviteFriendsToApp()
    {
        // Needs only an initialized SDK, not a session. The app_non_users filter limits the
        // request dialog to friends who do not use the app; recipients, exclusions, data and title
        // are left empty.
        if(FB.IsInitialized)
        {
            List<object> filters = new List<object>() { "app_non_users" };
            FB.AppRequest("Facebook12ZueId".Localize(), null, filters
                          , null, 0, String.Empty, String.Empty
                          , HandleResult
                         );
        }
    }

    public void RefreshScore(int score)
    {
        // Ignored without a session or before the profile has loaded. Keeps the higher of the
        // stored and given score and posts only a rise: stored 120 given 90 stays 120 and posts
        // nothing, given 150 becomes 150 and is posted.
        if(FB.IsLoggedIn && _user != null)
        {
            int old = _user.Score;
            _user.Score = Math.Max(_user.Score, score);

            if(old < _user.Score)
            {
                // Post score
                PostScore(_user.Score);
            }
            
            if(_friendsScores != null)
            {
                // Copies the score to the entry matched by ID, since that entry can be a separate
                // object built from the scores reply.
                for(int i = 0; i < _friendsScores.Count; ++i)
                {
                    if(_friendsScores[i].ID == _user.ID)
                    {
                        _friendsScores[i].Score = _user.Score;
                    }
                }

                // Negating CompareTo gives descending order; the event fires on every call that
                // reaches here, even when no score changed.
                _friendsScores.Sort( (FacebookPerson p, FacebookPerson q) => { return -p.Score.CompareTo(q.Score); } ); // DESC
                
                if(OnFriendsListUpdate != null)
                {
                    OnFriendsListUpdate();
                }
            }
        }
    }

	public void RefreshProfileData(string id = "me")
	{
		// The reply always goes to OnProfileDataRecive, which stores it as _user whatever id is
		// passed.
		FB.API("/"+id+"?fields=id,first_name,name,picture,scores", HttpMethod.GET, OnProfileDataRecive);
	}

    public void RefreshProfilePhoto(FacebookPerson user)
    {
        // Persons without an ID get no request. The closure writes the texture onto the given
        // object, which may be _user or a table entry; failed or empty replies are dropped without
        // an event.
        if(user.ID != null)
        {
		    FB.API("/" + user.ID + "/picture", HttpMethod.GET, (IGraphResult r) => 
		    {
		        if(string.IsNullOrEmpty(r.Error) && r.Texture != null)
		        {
		            user.Photo = r.Texture;
		            
		            if(OnUsersPhotoUpdate != null)
		            {
		                OnUsersPhotoUpdate();
		            }
		        }
		    });
        }
    }

    public void RefreshFriendsScores()
    {
        if(FB.IsLoggedIn)
        {
            // Fetches when there is no table yet or more than five minutes have passed: a call
            // four minutes after the last fetch is skipped, one six minutes after goes out.
            if(_friendsScores == null || (DateTime.Now - _scoresLastUpdate).TotalMinutes > 5)
            {
                // Set before the request, so further calls while it is pending are throttled too.
                _scoresLastUpdate = DateTime.Now;

                // Reads the app's scores edge, limited to ten entries, each with the score and the
                // user's names and picture.
                FB.API("/" + FB.AppId, HttpMethod.GET, OnScoresRecive
                    , new Dictionary<string,string>()
                    { 
                        { "fields", "scores.limit(10){score,user{first_name,name,picture}}" } 
                    }
                );
            }
        }
    }

    #endregion

    #region Events

    private void OnInitComplete()
	{
        if (FB.IsInitialized) 
		{
			Debug.Log("CzFacebookService.OnInitComplete: ActivateApp");
			// Signal an app activation App Event
			FB.ActivateApp();
			
			Debug.Log("CzFacebookService.OnInitComplete: After activation IsLoggedIn=" + FB.IsLoggedIn);
			// A session found at start-up is handled like a fresh login by calling OnAuthCallback
			// with a null result, which HandleResult logs as [null].
			if(FB.IsLoggedIn)
			{
				OnAuthCallback(null);
			}
		} 
		else 
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

    private void OnAuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn) 
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;

            if(!aToken.Permissions.Contains("publish_actions"))
            {
                LoginForPublish();
            }

            /// Reset scores and Gore user profile
            _scoresLastUpdate = DateTime.MinValue;

            // The profile and scores replies can arrive in either order, which is why both
            // handlers add the player to the table when missing; the timestamp reset above makes
            // RefreshFriendsScores fetch now.
            RefreshProfileData();
            RefreshFriendsScores();
        } 
        else 
        {
            Debug.Log("User cancelled login");
        }

        // Fires whether login succeeded or was cancelled.
        if (OnLoginStateUpdate != null) 
		{
			OnLoginStateUpdate();
		}

        HandleResult(result);
    }

	/// <summary>
	/// Called by the SDK with whether the game is shown; nothing is paused or resumed here.
	/// </summary>
	private void OnHideUnity(bool isGameShown) 
	{
	}

    void OnScoresRecive(IGraphResult result)
    {
        // A failed or cancelled reply leaves the existing table untouched.
        if (result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
        {
            Debug.Log("Scores recived " + result.GetType());

            List<object> scoresFriends = null;

            // Shape of the reply to the app-node query from RefreshFriendsScores: entries sit
            // under scores.data.
            if (result.ResultDictionary.ContainsKey("scores")) {
                // Get It From API/...scores=score,user{}
                scoresFriends = result.ResultDictionary.GetValueOrDefault<IDictionary>("scores")["data"] as List<object>;
            }

            // Fallback for replies whose entries form a top-level data list.
            if (scoresFriends == null && result.ResultDictionary.ContainsKey("data"))
            {
                // Get It From Users scores=score,user{} "scores.limit(5){user{first_name,name,picture,score}}"
                scoresFriends = (result.ResultDictionary["data"] as List<object>);
            }

            if (scoresFriends != null)
            {
                List<FacebookPerson> scoresTable = new List<FacebookPerson>(scoresFriends.Count);

                foreach (var entry in scoresFriends)
                {
                    // STAGE 1: Load Info
                    Dictionary<string,object> scoreFriend = entry as Dictionary<string,object>;
                    if(scoreFriend == null) {
                        continue;
                    }

                    FacebookPerson scorePerson = new FacebookPerson(scoreFriend);

                    // The player's own entry takes the locally held score, which RefreshScore
                    // keeps at the highest value seen, instead of the server's.
                    if(_user != null && scorePerson.ID == _user.ID)
                    {
                        scorePerson.Score = _user.Score;
                    }

                    scoresTable.Add(scorePerson);
                    Debug.Log(scorePerson);
                }

                // Textures from the previous table are reused by matching ID; only persons new to
                // the table, or everyone on a first load, get a photo request.
                if(_friendsScores != null && _friendsScores.Count > 0)
                {
                    foreach(var person in scoresTable)
                    {
                        FacebookPerson user = person; // For clousure with local var. copy

                        FacebookPerson friend = _friendsScores.Find(
                            // Find person by ID
                            man => man.ID == user.ID
                        );

                        if(friend != null) {
                            // copy photo if exists
                            user.Photo = friend.Photo;
                        }
                        else
                        {
                            RefreshProfilePhoto(user);
                        }
                    }
                }
                else
                {
                    foreach(var user in scoresTable)
                    {
                        RefreshProfilePhoto(user);
                    }
                }

                // The table is replaced, not merged, so a list obtained earlier from FriendsScores
                // no longer receives changes.
                _friendsScores = scoresTable;
                _scoresLastUpdate = DateTime.Now;

                // Append if needed
                if(_user != null && _friendsScores.Find( friend => friend.ID == _user.ID ) == null)
                {
                    // Added when the reply left the player out; with the ten-entry limit from
                    // RefreshFriendsScores the table can then hold eleven entries.
                    _friendsScores.Add(_user);
                }

                _friendsScores.Sort( (FacebookPerson p, FacebookPerson q) => { return -p.Score.CompareTo(q.Score); } ); // DESC

                if(OnFriendsListUpdate != null)
                {
                    OnFriendsListUpdate();
                }
            }
        }
        else 
        {
            Debug.Log("Scores recived Err: " + result.Error);
        }
        HandleResult(result);
    }

	void OnProfileDataRecive(IGraphResult result)
	{
		// Failed or cancelled replies change nothing and are only logged.
		if(string.IsNullOrEmpty(result.Error) && !result.Cancelled && result.ResultDictionary != null)
		{
            FacebookPerson user = new FacebookPerson(result.ResultDictionary as Dictionary<string, object>);
            
            if(_user != null)
            {
                // The new object keeps the texture already downloaded for the previous one.
                user.Photo = _user.Photo;
            }
            
            _user = user;

            GameSessionDataContainer playerGameSessions = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
            // Reconciles server and local best scores. Server 200, local 150: the local value
            // becomes 200 below. Server 100, local 150: RefreshScore raises the player to 150 and
            // posts it, and the local value stays 150.
            if(_user.Score < playerGameSessions.InfiniteLevelBestScore)
            {
                RefreshScore(playerGameSessions.InfiniteLevelBestScore);

                FacebookPerson friend = _friendsScores != null ? _friendsScores.Find( f => f.ID == _user.ID ) : null;
                if(friend != null) {
                    friend.Score = _user.Score;
                }
            }

            playerGameSessions.InfiniteLevelBestScore = _user.Score;
            
			if(OnUserDataUpdate != null)
			{
				OnUserDataUpdate();
			}
                        
            // A photo is requested after every profile reply, even when one was carried over.
            RefreshProfilePhoto(_user);
            
            // Put myself into friends list if exists
            if(_user != null && _friendsScores != null && _friendsScores.Find( friend => friend.ID == _user.ID ) == null)
            {
                // Covers a scores reply that arrived before the profile, when the player could not
                // yet be added there.
                _friendsScores.Add(_user);
                _friendsScores.Sort( (FacebookPerson p, FacebookPerson q) => { return -p.Score.CompareTo(q.Score); } ); // DESC

                if(OnFriendsListUpdate != null)
                {
                    OnFriendsListUpdate();
                }

            }
        }
        HandleResult(result);
	}

    void OnProfilePhotoRecive(IGraphResult result)
    {
        // Logs reply details on success; the texture is not stored anywhere.
        if(string.IsNullOrEmpty(result.Error) && result.Texture != null)
        {
			Debug.Log("Accept Image for " + result.RawResult + " " + 
			          result.ResultList+ " " + result.Texture);
        }
        HandleResult(result);
    }

    #endregion

    /// <summary>
    /// Handles the result.
    /// </summary>
    /// <param name="result">Result.</param>
    protected void HandleResult(IResult result) 
	{
		// Null-safe because OnInitComplete passes a null result through OnAuthCallback.
		Debug.Log("FB HandleRequest: " + (result == null ? "[null]" : result.RawResult));
	}

    public bool CanLogin
    {
        get
        {
            // False until the asynchronous SDK initialization finishes.
            return FB.IsInitialized;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="CzFacebookService"/> is logged in.
    /// </summary>
    /// <value><c>true</c> if this instance is logged in; otherwise, <c>false</c>.</value>
    public bool IsLoggedIn
    {
        get {
            return FB.IsLoggedIn;
        }   
    }

    /// <summary>
    /// Gets the scores.
    /// </summary>
    /// <value>The scores.</value>
    public FacebookPerson User
    {
        get {
            return _user;
        }
    }

    /// <summary>
    /// Gets the scores list.
    /// </summary>
    /// <value>The scores list.</value>
    public List<FacebookPerson> FriendsScores
    {
        get {
            // Null while signed out, even if a table is still cached.
            return IsLoggedIn ? _friendsScores : null;
        }
    }
}
