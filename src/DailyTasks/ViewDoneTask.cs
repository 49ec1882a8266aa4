/*
 * Shows a message banner, with or without a reward panel beside it, and plays its Start animation;
 * OnFinishAnimation hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DailyTasks
{
    public class ViewDoneTask : MonoBehaviour
    {
	    [SerializeField] private RectTransform _messagePanel;
	    [SerializeField] private Text _message;
	    [SerializeField] private RectTransform _rewardPanel;
	    [SerializeField] private Text _reward;

	    private Animator _animator;
	    private float _rewardSize;

	    public void Awake()
	    {
		    _animator = GetComponent<Animator>();
			// The reward panel width is read here, before the object is deactivated, and later
			// used to shrink or widen the message panel.
			_rewardSize = _rewardPanel.rect.width;
		    gameObject.SetActive(false);
	    }

		public void Show(string message, string reward)
	    {
		    // The width is changed only when the reward panel's visibility actually flips, so
		    // repeated calls do not shrink the message panel again and again.
		    if (!_rewardPanel.gameObject.activeSelf)
		    {
				_messagePanel.offsetMax = new Vector2(_messagePanel.sizeDelta.x - _rewardSize, _messagePanel.sizeDelta.y);
				_rewardPanel.gameObject.SetActive(true);
			}
			_message.text = message;
		    _reward.text = reward;
		    
			Show();
	    }

		public void Show(string message)
		{
			if (_rewardPanel.gameObject.activeSelf)
			{
				_messagePanel.offsetMax = new Vector2(_messagePanel.sizeDelta.x + _rewardSize, _messagePanel.sizeDelta.y);
				_rewardPanel.gameObject.SetActive(false);
			}
			_message.text = message;
			Show();
		}

	    private void Show()
	    {
		    if (!gameObject.activeSelf)
		    {
			    gameObject.SetActive(true);
		    }

		    if (_animator != null)
		    {
			    _animator.SetTrigger("Start");
		    }
	    }

	    public void OnFinishAnimation()
	    {
			gameObject.SetActive(false);
	    }
    }
}
