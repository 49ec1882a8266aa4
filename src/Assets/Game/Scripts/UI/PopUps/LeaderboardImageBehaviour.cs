/*
 * Picks the leaderboard image's sprite on Awake, using the iOS sprite for iOS builds and the
 * Android sprite otherwise, then scales it to 1.2 in x and y.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI.PopUps


{
    public class LeaderboardImageBehaviour : MonoBehaviour
    {
        [SerializeField]
        Image _image;

        [SerializeField]
        Sprite _androidImage;
        [SerializeField]
        Sprite _iOSImage;

        public void Awake()
        {
            _image.sprite = Config.BuildTarget == Config.BuildTargetType.Ios ? _iOSImage : _androidImage;
            _image.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
        }
    }
}
