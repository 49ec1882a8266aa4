/*
 * Popup listing the signed-in user's Facebook friends with their scores. It rebuilds the rows when
 * it appears and whenever the Facebook service reports a friends-list update, which it listens for
 * only while enabled, and it asks the service to refresh the friends' scores. The row list is
 * reused across refreshes, with rows created or destroyed so their count matches the friends list.
 * Without a logged-in user, a placeholder view replaces the list.
 */
using System.Collections.Generic;
using Assets.Game.Scripts.Services;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.UI;
public class LeaderboardPopUp : BasePopup
{

    [SerializeField]
    Transform _scoresHolder;
    [SerializeField]
    GameObject _scoreItemPrefab;
    [SerializeField]
    GameObject _viewOnUnavailable;

    Sprite _defaultAva;
    List<UIScoresRow> _scoreItems;
    /// <summary>
    /// Set when the popup appears and cleared by Close, so Close acts once per opening.
    /// </summary>
    bool _isOpened;

    public override void OnAppearedAction()
    {
        _isOpened = true;
        base.OnAppearedAction();
        RefreshScoresTable();
        ServicesLocator.FacebookService.RefreshFriendsScores();
    }

    void Awake()
    {
        // Takes the prefab's avatar sprite once, before any row overrides it, as the fallback for
        // friends without a photo.
        if (_defaultAva == null && _scoreItemPrefab != null)
        {
            _defaultAva = _scoreItemPrefab.GetComponent<UIScoresRow>().Picture.overrideSprite;
        }
    }

    void OnEnable()
    {
        ServicesLocator.FacebookService.OnFriendsListUpdate += RefreshScoresTable;
    }

    void OnDisable()
    {
        ServicesLocator.FacebookService.OnFriendsListUpdate -= RefreshScoresTable;
    }


    public void RefreshScoresTable()
    {
        FacebookPerson user = ServicesLocator.FacebookService.User;
        if (ServicesLocator.FacebookService.IsLoggedIn && user != null)
        {
            _viewOnUnavailable.SetActive(false);
            _scoresHolder.gameObject.SetActive(true);

            if (_scoreItems == null)
            {
                _scoreItems = new List<UIScoresRow>();
            }

            List<FacebookPerson> friendsScores = ServicesLocator.FacebookService.FriendsScores ?? new List<FacebookPerson>();

            // Runs to the larger of the two counts: rows are reused, created for extra friends and
            // destroyed when left over. RemoveAt(i--) keeps i on the next row, so with 3 friends
            // and 5 rows, rows 3 and 4 are both removed at index 3.
            for (int i = 0; i < friendsScores.Count || i < _scoreItems.Count; i++)
            {
                UIScoresRow row = null;
                if (i >= _scoreItems.Count)
                {
                    row = Object.Instantiate<GameObject>(_scoreItemPrefab).GetComponent<UIScoresRow>();
                    row.transform.SetParent(_scoresHolder);
                    row.transform.localScale = Vector3.one;
                    _scoreItems.Add(row);
                }
                else
                {
                    row = _scoreItems[i];
                }
                if (i < friendsScores.Count)
                {
                    row.Name = friendsScores[i].Name;
                    row.Number = (i+1).ToString();
                    row.User = friendsScores[i];
                    // The user's own row shows its score and is not clickable; friends ahead of
                    // the user show a prefixed score and are not clickable; the rest are clickable
                    // and show localized text instead of a score.
                    if (friendsScores[i].ID == user.ID)
                    {
                        row.Clickable = false;
						row.Score = friendsScores[i].Score.ToString();
                    } else if (friendsScores[i].Score > user.Score)
                    {
                        row.Clickable = false;
                        row.Score = "LeaderboardZue1Id".Localize() + friendsScores[i].Score.ToString();
                    }
                    else
                    {
                        row.Clickable = true;
                        row.Score = "LeaderboardZue2Id".Localize();
                    }
                    // Friends without a photo get the default avatar captured in Awake.
                    if (friendsScores[i].Photo != null)
                    {
                        row.Picture.overrideSprite = friendsScores[i].PhotoSprite;
                    }
                    else
                    {
                        row.Picture.overrideSprite = _defaultAva;
                    }
                }
                else
                {
                    Object.Destroy(row.gameObject);
                    _scoreItems.RemoveAt(i--);
                }
            }
            // The height allows one row more than the row count at 85 units each, so 4 rows give
            // 425; the holder is then moved back to its anchor.
            _scoresHolder.GetComponent<RectTransform>().SetHeight((_scoreItems.Count + 1) * 85);
            _scoresHolder.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        } else {
            _viewOnUnavailable.SetActive(true);
            _scoresHolder.gameObject.SetActive(false);
        }
    }

    public void RefreshUsersImages()
    {
    }

    public void OnClickLogout()
    {
        ServicesLocator.FacebookService.Logout();
        Close();
    }

    public void OnClickInviteFriends()
    {
        ServicesLocator.FacebookService.InviteFriendsToApp();
        ServicesLocator.AnalyticService.InviteFriends();
    }

    public void Close()
    {
        // Repeated calls, such as logout followed by a close tap, close the popup only once per
        // opening.
        if (!_isOpened)
        {
            return;
        }
        _isOpened = false;
        NavigationController.CloseCurrentPopUp(true);
    }
}
