/*
 * Contract for Facebook login, for the user's data and friends' scores, and for score sharing and
 * invites. Login state, user data, photo and friends-list changes each raise their own update
 * event.
 */
using System;
using System.Collections.Generic;

public interface IFacebookService
{
	event Action OnLoginStateUpdate;

	event Action OnUserDataUpdate;

	event Action OnUsersPhotoUpdate;

	event Action OnFriendsListUpdate;

	bool CanLogin { get; }

	bool IsLoggedIn { get; }

	FacebookPerson User { get; }

	List<FacebookPerson> FriendsScores { get; }

	void Login();

	void LoginForPublish();

	void Logout();

	void RefreshScore(int score);

	void RefreshFriendsScores();

	void ShareOnBeatUser(FacebookPerson user, int score);

	void InviteFriendsToApp();
}
