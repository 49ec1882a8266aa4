/*
 * Holds one Graph API person (ID, names, score, photo URL and downloaded texture), built either
 * from explicit values or from a reply dictionary. Photo and PhotoSprite are kept in step: the
 * sprite is created from the texture on first read and dropped whenever the texture is replaced
 * through Photo.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;
using UnityEngine;


/// <summary>
/// Facebook person information
/// </summary>
public class FacebookPerson
{
    public string FullName;
    public string FirstName;

    public string ID;
    public int Score;

    public string PhotoUrl;
    /// <summary>
    /// Assign through Photo rather than this field, so the cached sprite is reset.
    /// </summary>
    public Texture2D _photo;

    private Sprite _sprite;

	public FacebookPerson(string id, string fullName, int score, string name = "")
    {
        this.ID = id;
        this.Score = score;
        this.FullName = fullName;
        // An empty name falls back to the full name.
        this.FirstName = name.IsEmpty() ? fullName : name;
    }

    public FacebookPerson(Dictionary<string,object> fromScoreTable)
    {
        Dictionary<string,object> person;

        // Two reply shapes are accepted: a score entry with its own score and a nested user, or a
        // user node that carries a scores list.
        if (fromScoreTable.ContainsKey("user")) {
            person = fromScoreTable.GetDictionary("user");
            // Read as long and narrowed to int; values beyond int range wrap.
            this.Score = (int)fromScoreTable.GetValueOrDefault<long>("score");
        } else {
            person = fromScoreTable;
            if (person.ContainsKey("scores")) {
                List<object> scoresFriends = person.GetValueOrDefault<IDictionary>("scores")["data"] as List<object>;

                // Takes the score from the first entry whose user id equals this person's id;
                // Score stays 0 when none matches.
                foreach(var entry in scoresFriends)
                {
                    IDictionary score = entry as IDictionary;


                    if(score == null || !score.Contains("user")) {
                        continue;
                    }

                    var user = score["user"] as Dictionary<string,object>;
                    if( user != null && user.GetValueOrDefault<string>("id") == person.GetString("id"))
                    {
                        this.Score = (int)(score as Dictionary<string,object>).GetValueOrDefault<long>("score");
                        break;
                    }
                }
            }
        }

        this.ID = person.GetString("id");
        this.FullName = person.GetString("name");
        // Without first_name, the full name is used.
        this.FirstName = person.ContainsKey("first_name") ? person.GetString("first_name") : this.FullName;
        
        /// Fetch image information
        IDictionary pic = person.GetValueOrDefault<IDictionary>("picture");

        // PhotoUrl stays null without picture.data; no texture is loaded here.
        if(pic != null && pic.Contains("data")) {
            this.PhotoUrl = (pic["data"] as Dictionary<string,object>).GetString("url");
        }
    }

    #region System.Object overrides

    public override string ToString()
    {
        return string.Format(@"[FacebookPerson: ID={0} Name={1} Score={2} Pic={3} PicUrl={4}]"
            , this.ID, this.Name, this.Score
            , this.Photo == null ? "none" : this.Photo.ToString()
            , this.PhotoUrl
        );
    }

    #endregion

    #region Property

    public string Name { 
        get {        
            // Falls back to the full name when the first name is empty.
            return FirstName.IsEmpty() ? FullName : FirstName;
        }
    }

    public Texture2D Photo
    {
        get {
            return _photo;
        }
        set {
            _photo = value;

            // Dropping the sprite makes PhotoSprite rebuild it from the new texture.
            if(_sprite != null)
            {
                _sprite = null;
            }
        }
    }

    public Sprite PhotoSprite
    {
        get {
            // Builds a sprite over the whole texture with a centred pivot; with no photo it
            // returns null without caching it, so the next read tries again.
            return _sprite ?? (_sprite = Photo == null ? null : Sprite.Create(Photo, new Rect(0.0f, 0.0f, Photo.width, Photo.height), Vector2.one / 2.0f));
        }
    }
    #endregion
}
