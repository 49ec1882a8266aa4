using System;
using System.Collections.Generic;

using Facebook.Unity;

public class NullFacebookSevrice : IFacebookService {

	public NullFacebookSevrice() {
	}

    /// <summary>
    /// Occurs when on login state update.
    /// </summary>
    public event Action OnLoginStateUpdate;

    /// <summary>
    /// Occurs when on friends list update.
    /// </summary>
    public event Action OnFriendsListUpdate;

    /// <summary>
    /// Occurs when on user data update.
    /// </summary>
    public event Action OnUserDataUpdate;

    /// <summary>
    /// Occurs when on users photo update.
    /// </summary>
    public event Action OnUsersPhotoUpdate;

    public void Login() {
        // do null impl
    }

    public void LoginForPublish() {
        // do null impl
    }

    public void Logout() {
        // do null impl
    }

    public void RefreshScore(int score) {
        // do null impl
    }

    public void RefreshFriendsScores() {
        // do null impl
    }

    public void ShareOnBeatUser(FacebookPerson user, int score) {
        // do null impl
    }

    public void InviteFriendsToApp() {
        // do null impl
    }

    public bool CanLogin {
        // False keeps login controls disabled.
        get { return false; }
    }

    public bool IsLoggedIn {
        get { return false; }
    }

    /// <summary>
    /// Gets the scores.
    /// </summary>
    /// <value>The scores.</value>
    public FacebookPerson User {
        get { return null; }
    }

    /// <summary>
    /// Gets the scores list.
    /// </summary>
    /// <value>The scores list.</value>
    public List<FacebookPerson> FriendsScores {
        // Null matches the logged-out state of the real service, so callers must already handle
        // it.
        get { return null; }
    }        
}
