/*
 * Runs a player's stepping through a PlayerCharacterStepController. Init binds the character,
 * StartMovement reads the control type from the profile and requests the first step, and Tick is
 * forwarded to the controller only while started. Each completed step raises EventWasMade, which
 * increments MadeStepsCount and, for the two TapOrTwo control types, requests the next step at
 * once. Direction is a sign, 1 or -1.
 */
using System;
using UnityEngine;

using Assets.Game.Scripts.Services;

public class Movement : MonoBehaviour, ITickable
{
  public enum DirectionType
  {
    Direct = 1,
    Revert = -1
  }

  [SerializeField]
  private PlayerCharacterStepController _stepController;

  private PlayerCharacterHandler _character;

  public int MadeStepsCount { get; set; }

  public DirectionType Direction { get; private set; }

  public bool IsStarted { get; private set; }

  public float MinStepDistance
  {
    get { return _stepController.MinDistance; }
  }

  public PlayerCharacterStepController StepController 
  {
    get
    {
      return _stepController;
    }
  }

  private bool _isInfinite = true;

  public event Action<DirectionType> EventDirrectionChanged;

  public void Start()
  {
    Direction = DirectionType.Direct;
    MadeStepsCount = 0;
  }

  public void Init(PlayerCharacterHandler character, float minStepDistance, bool isNeedResetStepMultiplier = true)
  {
    IsStarted = false;
    _character = character;
    _stepController.Init(_character, minStepDistance, isNeedResetStepMultiplier);
  }

  public void DeInit()
  {
    IsStarted = false;
    _stepController.Deinit();
  }

  public void Tick()
  {
    if( !IsStarted ) return;
    
    _stepController.Tick();    
  }

  public void StartMovement()
  {
    _stepController.ControlVariation = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;   
    
    // Only the TapOrTwo variants chain steps automatically; other variants get no follow-up step
    // from this class.
    _isInfinite = _stepController.ControlVariation == PlayerCharacterStepController.StepVariation.TapOrTwo || _stepController.ControlVariation == PlayerCharacterStepController.StepVariation.TapOrTwoByButtons;
    IsStarted = true;
    _stepController.EventWasMade += OnStepWasMade;
    _stepController.Made(Direction);
  }

  public void StopMovement()
  {
    _stepController.EventWasMade -= OnStepWasMade;
    _isInfinite = false;
    IsStarted = false;
  }

  public DirectionType ChangeDirection()
  {
    // Negating the underlying int swaps Direct (1) and Revert (-1).
    Direction = (DirectionType)(-(int)Direction);
    // Also flips the balls' influence areas and passes the new value to listeners.
    _character.ChangeBallsInfluenceAreaDirrections();
    EventDirrectionChanged.SafeInvoke(Direction);
    return Direction;
  }

  public void NextControlVariant()
  {
    // Moves ControlType to the next enum value, wrapping by modulo the count: with 3 values, index
    // 2 goes to 0. The value is written to the profile and is read at the next StartMovement.
    if( Enum.GetValues( typeof( PlayerCharacterStepController.StepVariation ) ).Length > 0 )
      ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType = (PlayerCharacterStepController.StepVariation)(((int)_stepController.ControlVariation + 1) % Enum.GetValues(typeof(PlayerCharacterStepController.StepVariation)).Length);
  }

  private void OnStepWasMade(PanelCharacterHandler collidedPanel, PanelCharacterHandler repulsionPanel)
  {
    // Checks both the flag and the current variant, so a step made under a non-chaining variant
    // requests no further step.
    bool isInfinite = _isInfinite && (_stepController.ControlVariation == PlayerCharacterStepController.StepVariation.TapOrTwo || _stepController.ControlVariation == PlayerCharacterStepController.StepVariation.TapOrTwoByButtons);
    MadeStepsCount++;

    if( isInfinite )
    {
      _stepController.Made(Direction);
    }
  }
}
