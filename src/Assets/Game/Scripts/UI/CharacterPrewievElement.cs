/*
 * A scroll-list element that previews a character. It drives an Animator for the shift and
 * highlight states. It tints its front and back images white when active in the list, or a dark
 * colour when not. It can also show or hide a background along with every Image under a drops
 * container. UpdateData passes the id to the base class and then sets the active flag, so each
 * data refresh also retints the images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI
{
    public class CharacterPrewievElement : CScrollListElement
    {
        /// <summary>
        /// These values start at 1 and go to the Animator's "Shift" integer unchanged, so the
        /// Animator's transition conditions must use these same numbers.
        /// </summary>
        public enum ShiftType
        {
            FromCenterToRight = 1, FromCenterToLeft = 2, FromRightToCenter = 3, FromLeftToCenter = 4
        }

        [SerializeField] private Image _fowardImage;
        [SerializeField] private Image _backImage;
        [SerializeField] private Animator _elementAnimator;
        [SerializeField] private Color _deactivateColor = new Color(12f / 255f, 14f / 255f, 19f / 255f);

        [SerializeField] private Image _background;
        [SerializeField] private GameObject _dropsContainer;

        public string CharacterId
        {
            get { return ElementId; }
        }

        private bool _isActiveInScrollList;

        public void UpdateData(string elementId, bool isActiveInScrollList)
        {
            base.UpdateData(elementId);
            IsActiveInScrollList = isActiveInScrollList;
        }

        public void Shif(ShiftType type)
        {
            _elementAnimator.SetInteger("Shift", (int) type);
        }

        public override void Highlight(bool isAnimated = true)
        {
            base.Highlight(isAnimated);
            _elementAnimator.SetBool("IsHighLighted", true);
        }

        public override void Reset(bool isAnimated = true)
        {
            base.Reset(isAnimated);
            _elementAnimator.SetBool("IsHighLighted", false);
        }

        public bool IsActiveInScrollList
        {
            get { return _isActiveInScrollList; }
            // The setter applies the tint every time it is called, even when the value has not
            // changed.
            set
            {
                _isActiveInScrollList = value;
                if (_isActiveInScrollList)
                    ActivateInScrollList();
                else
                    DeactivateInScrollList();
            }
        }

        private void ActivateInScrollList()
        {
            _fowardImage.color = Color.white;
            _backImage.color = Color.white;
        }

        private void DeactivateInScrollList()
        {
            _fowardImage.color = _deactivateColor;
            _backImage.color = _deactivateColor;
        }

        public void ShowBackground(bool value)
        {
            _background.enabled = value;
            // GetComponentsInChildren also returns an Image on the container itself, and by
            // default it skips inactive children, so images that are inactive at that moment are
            // not toggled.
            var images = _dropsContainer.GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                image.enabled = value;   
            }
        }
    }
}
