/*
 * Opens and closes a revive dialog by driving two Animators and swapping two groups of panels:
 * cover panels are shown while it is closed and recover panels while it is open. Closing plays the
 * close animation and deactivates the object either at once or half a second later.
 */
using EvdeNex.CUIElements;
using UnityEngine;

namespace Assets.Game.Scripts.UI.PopUps
{
    public class UIReviveDialog : MonoBehaviour
    {
        [SerializeField] private GameObject[] _coverPanels;
        [SerializeField] private GameObject[] _recoverPanels;

        public bool IsOpen { get; private set; }

        [SerializeField] private Animator _animator;
        [SerializeField] private Animator _upscaleItem;
        [SerializeField] public CButton CanselButton;

        /// <summary>
        /// With force the object is switched off immediately, cutting the close animation short;
        /// otherwise the delayed check lets the animation play first.
        /// </summary>
        public void SetOpen(bool open, bool force = false)
        {
            if (open)
            {
                Show();
            }
            else
            {
                Hide();
                if (force)
                    gameObject.SetActive(false);
                else
                    DelaysManager.Instance.ScheduleAction(() =>
                    {
                        // A Show in the meantime keeps the dialog.
                        if (!IsOpen)
                            gameObject.SetActive(false);
                    }, 0.5f);
            }

            if (_coverPanels != null)
            {
                foreach (var panel in _coverPanels)
                {
                    panel.SetActive(!open);
                }
            }
            if (_recoverPanels != null)
            {
                foreach (var panel in _recoverPanels)
                {
                    panel.SetActive(open);
                }
            }
        }

        public void Hide()
        {
            IsOpen = false;
            OnClose();
        }

        public void Show()
        {
            IsOpen = true;
            gameObject.SetActive(true);
            // The Animator parameters are set one tick after SetActive(true) rather than in the
            // same call.
            DelaysManager.Instance.NextTickAction(() =>
            {
                _animator.SetBool("IsActive", true);
                _upscaleItem.SetBool("Large", true);
            });
        }

        protected void OnClose()
        {
            _animator.SetBool("IsActive", false);
            _upscaleItem.SetBool("Large", false);
        }
    }
}
