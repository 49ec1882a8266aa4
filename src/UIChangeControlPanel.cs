/*
 * Lets the player switch between two control schemes stored in the profile's GameDataContainer.
 * Awake caches the container and syncs the buttons to the saved scheme. Button handlers are
 * attached only while the panel is enabled, and each click writes the new scheme and then
 * refreshes the buttons.
 */
using Assets.Game.Scripts.Services;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class UIChangeControlPanel : MonoBehaviour
{
  [SerializeField]
  private CToggleButton _controlByTapButton;
  [SerializeField]
  private CToggleButton _controlByButtonsButton;
  private GameDataContainer _gameDataContainer;

  public void Awake()
  {
    _gameDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();
    SetSettingsByCurrentControleType();
  }

  /// <summary>
  /// The handlers are paired with OnDisable, so a panel toggled by its popup never holds duplicate
  /// subscriptions.
  /// </summary>
  public void OnEnable()
  {
    _controlByTapButton.PressedEvent += OnControlByTapButtonClicked;
    _controlByButtonsButton.PressedEvent += OnControlByButtonsButtonClicked;
  }

  public void OnDisable()
  {
    _controlByTapButton.PressedEvent -= OnControlByTapButtonClicked;
    _controlByButtonsButton.PressedEvent -= OnControlByButtonsButtonClicked;
  }

  public void OnControlByTapButtonClicked(CToggleButton button)
  {
    _gameDataContainer.ControlType = PlayerCharacterStepController.StepVariation.TapOrTwo;
    SetSettingsByCurrentControleType();
  }

  public void OnControlByButtonsButtonClicked(CToggleButton button)
  {
    _gameDataContainer.ControlType = PlayerCharacterStepController.StepVariation.TapOrTwoByButtons;
    SetSettingsByCurrentControleType();
  }

  private void SetSettingsByCurrentControleType()
  {
    // The button for the active scheme becomes white and non-interactable. The other stays gray
    // and clickable, so only the switch to the other scheme can be pressed.
    switch (_gameDataContainer.ControlType)
    {
      case PlayerCharacterStepController.StepVariation.TapOrTwo:
        _controlByButtonsButton.Interactable = true;
        _controlByButtonsButton.ButtonColor = Color.gray;
        _controlByTapButton.Interactable = false;
        _controlByTapButton.ButtonColor = Color.white;
        break;
      case PlayerCharacterStepController.StepVariation.TapOrTwoByButtons:
        _controlByTapButton.Interactable = true;
        _controlByTapButton.ButtonColor = Color.gray;
        _controlByButtonsButton.Interactable = false;
        _controlByButtonsButton.ButtonColor = Color.white;
        break;
      default:
        // An unknown scheme is only logged, and both buttons keep their previous state.
        Assert.Log("Undefine control type " + _gameDataContainer.ControlType);
        break;
    }
  }
}
