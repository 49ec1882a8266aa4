/*
 * Hooks the Button on the same GameObject in Awake, so each click opens the more-apps screen
 * through the services locator.
 */
using Assets.Game.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI.PopUps
{
	public class MoreGamesButtonBehaviour : MonoBehaviour
	{
		public void Awake()
		{
			var button = GetComponent<Button>();
			button.onClick.AddListener(OnButtonClick);
		}

		private static void OnButtonClick()
		{
			ServicesLocator.MoreGamesService.ShowMoreApps();
		}
	}
}
