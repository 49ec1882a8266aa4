/*
 * One row of a scores list. It wraps optional Text fields for name, score and number, a picture
 * and a share icon. Clicking it shares against the row's FacebookPerson.
 */
using Assets.Game.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;

public class UIScoresRow : MonoBehaviour
{
    [SerializeField]
    protected Text _textName;
    [SerializeField]
    protected Text _textScore;
    [SerializeField]
    protected Text _textNum;
    [SerializeField]
    protected Image _image;
    [SerializeField]
    protected Image _shareIco;

    protected FacebookPerson _user;

    public void OnClickAction()
    {
        // Rows without a user do nothing when clicked.
        if (_user != null)
        {
            ServicesLocator.FacebookService.ShareOnBeatUser(User, 0);
        }
    }

    public string Name
    {
        // An unassigned Text field reads as empty and ignores writes; the same holds for Score and
        // Number.
        get { return _textName != null ? _textName.text : string.Empty; }
        set { if (_textName != null) _textName.text = value; }
    }

    public string Score
    {
        get { return _textScore != null ? _textScore.text : string.Empty; }
        set
        {
            if (_textScore != null)
            {
                _textScore.text = value;

                // Example: "1200" parses, so the max size is 32; "-" does not, so it is 16.
                var number = 0;
                // Numeric scores may grow to size 32 and text to 16.
                _textScore.resizeTextMaxSize = int.TryParse(value, out number) ? 32 : 16;
            }
        }
    }

    public string Number
    {
        get { return _textNum != null ? _textNum.text : string.Empty; }
        set { if (_textNum != null) _textNum.text = value; }
    }

    public Image Picture { get { return _image; } }

    public FacebookPerson User { get { return _user; } set { _user = value; } }

    public bool Clickable
    {
        // Reads and writes the Button on the same object, looked up on every access.
        get { return GetComponent<Button>().interactable; }
        set
        {
            GetComponent<Button>().interactable = value;
            // The share icon is visible exactly when the row can be clicked.
            _shareIco.gameObject.SetActive(value);
        }
    }
}
