/*
 * Runs one step of a two-ball character. Made picks the moving ball, swapping roles when the
 * direction changes, and hooks that ball's collision and trigger events. It either launches at
 * once or after an animation and two 0.05 s delays. StartBallMovement applies an impulse tilted by
 * the repulsion panel's rotation. While the ball is in flight, leaving an aligning point lets Tick
 * smooth-damp both joint distances toward the entry of _posibleStepDistancePoints picked by
 * StepMultiplier. Hitting a panel further along the movement direction ends the step, swaps the
 * ball roles and raises EventWasMade. _isPushOffPending and _isStarted together block overlapping
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.ValdariaUtils;
using UnityEngine;
using UnityEngine.UI;
using Assets.Game.Scripts.Services;

[Serializable]
public class PlayerCharacterStepController : ITickable
{
    /// <summary>
    /// Receives the panel the step pushes from, which can be null, and whether the ball roles were
    /// swapped.
    /// </summary>
    public Action<PanelCharacterHandler, bool> EventWillMade;
    /// <summary>
    /// Receives the landing panel first and the repulsion panel second.
    /// </summary>
    public Action<PanelCharacterHandler, PanelCharacterHandler> EventWasMade;

    [SerializeField] private float _impulseForce = 30f;
    [SerializeField] [Range(0.01f, 5f)] private float _changingDistanceCoeficient = .1f;
    [Range(0.01f, 100f)] [SerializeField] private float _changingDistanceMaxSpeed = 1f;
    [SerializeField] private PlayerCharacterStepAligningController _characterAlignController;
    /// <summary>
    /// Indexed by StepMultiplier, clamped to MaxDistanceMultiplier-1. Init fills it with the
    /// minimum step, and UpdateStepDistancesByTargetPositions replaces it.
    /// </summary>
    private List<float> _posibleStepDistancePoints = new List<float>();
    private Vector2 _impulseVector;
    /// <summary>
    /// Velocity state that SmoothDamp carries from one frame to the next.
    /// </summary>
    private float _changingDistanceSpeed;
    private PlayerCharacterHandler _character;
    private float _distanceCurr;
    private PanelCharacterHandler _repulsionPanel; //User for step direction (from that panel the step is going)
    private PanelCharacterHandler _lastRepulsionPanel;
    private PanelCharacterHandler _lastCollidedPanel; //Last collided panel. The step ends on it skips the check so it needs
    private bool _isStarted;
    private bool _isPushOffPending;
    private bool _isChangingDistanceActive;
    private CharacterBall _movingBall;
    private StepVariation _controlVariation = StepVariation.TapOrTwoByButtons;
    private float _defaultMinStep;
    [SerializeField] private int _maxDistanceMultiplier = 4;
    private int _stepMultiplier;
    private int _lastStepMultiplier;
    public enum StepVariation
    {
        TapOrTwo,
        TapOrTwoByButtons
    }

    protected void Log(string method, string message)
    {
        CzDebug.RegistredLog(message, GetType(), method);
    }

    /// <summary>
    /// A reset call must come first, because only it stores _character, which the Distance setter
    /// dereferences.
    /// </summary>
    public void Init(PlayerCharacterHandler character, float minDistance,bool isNeedResetStepMultiplier)
    {
        if (isNeedResetStepMultiplier)
        {
            _defaultMinStep = minDistance;
            for (int i = 0; i < MaxDistanceMultiplier; i++)
            {
                // Adds MaxDistanceMultiplier entries, so clamped indices up to
                // MaxDistanceMultiplier-1 exist.
                _posibleStepDistancePoints.Add(_defaultMinStep);
            }
            _character = character;
            _distanceCurr = minDistance;
            _stepMultiplier = _lastStepMultiplier = 0;
            StepDirection = Movement.DirectionType.Direct;
        }
        else
        {
            _stepMultiplier = _lastStepMultiplier;
            // Restores the previous multiplier and its distance. For example, a multiplier of 5
            // with a maximum of 4 uses index 3.
            Distance = _posibleStepDistancePoints[Math.Min(_stepMultiplier, MaxDistanceMultiplier-1)];
        }
        // The control type is reread from the player profile on every Init.
        ControlVariation = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
    }

    public void Deinit()
    {
        // A step in flight or waiting for its push-off is dropped with its ball handlers.
        if (_movingBall != null)
        {
            // ResetCurrentStep dereferences _movingBall, so it only runs when a ball was set.
            ResetCurrentStep();
        }
        DelaysManager.Instance.UncheduleAction(OnStepStartAnimationCompliteCallback);
        // Unscheduling both callbacks stops a pending push-off from launching the ball after
        // _movingBall is cleared.
        DelaysManager.Instance.UncheduleAction(StartBallMovement);
        _repulsionPanel = null;
        _isChangingDistanceActive = _isStarted = _isPushOffPending = false;
        _movingBall = null;
        // Goes through the setter, which stops the stretch sounds when the multiplier was above 0
        // and records the old value as the last multiplier.
        StepMultiplier = 0;
        _characterAlignController.Reset();
    }

    /// <summary>
    /// A second call while a step is in progress, its push-off delay included, is ignored.
    /// </summary>
    public void Made(Movement.DirectionType direction)
    {
        if (_isStarted || _isPushOffPending)
        {
            return;
        }
        _isPushOffPending = true;
        // On a direction change the repulsion panel stays the same. Otherwise the panels shift:
        // after stepping from A onto B, the next step pushes from B and remembers A.
        bool needBallRolesSwapping = StepDirection != direction;
        if (needBallRolesSwapping)
        {
            _character.SwapBallsRoles();
            StepDirection = direction;
            _lastRepulsionPanel = _lastCollidedPanel;
        }
        else
        {
            _lastRepulsionPanel = _repulsionPanel;
            _repulsionPanel = _lastCollidedPanel;
        }

        // Raised before the moving ball is wired up.
        EventWillMade.SafeInvoke(_repulsionPanel, needBallRolesSwapping);
        _movingBall = _character.MovingBall;
        _movingBall.DistanceJoint.enabled = true;
        _movingBall.EventMovingCollision += OnBallCollisionDetected;
        _characterAlignController.Register(_movingBall);
        // Gravity stays off through the step, because nothing in the shown code restores it.
        _character.GravityScale = 0;
        _movingBall.EventTriggerExit += EventOnMovingTriggerExit;
        _movingBall.EventTrigger += EventOnMovingTrigger;

        // After an earlier step the launch waits for the StepEnd animation, then 0.05 s to the
        // callback and another 0.05 s to StartBallMovement. The first step with no earlier panel
        // launches at once.
        if (_lastRepulsionPanel != null)
        {
            _movingBall.Body.ActiveBallType.PlayAnimation("StepEnd", _movingBall.IsImmortal, 2.1f, 0, null);
            DelaysManager.Instance.ScheduleAction(OnStepStartAnimationCompliteCallback, 0.05f);
        }
        else
        {
            StartBallMovement();
        }
        
    }

    /// <summary>
    /// Scheduled only when _lastRepulsionPanel is non-null, so it can dereference the panel
    /// directly.
    /// </summary>
    public void OnStepStartAnimationCompliteCallback()
    {
        _lastRepulsionPanel.ChangePanelState(PanelState.TouchedEnd);
        _lastRepulsionPanel.NeedHeartUp();
        DelaysManager.Instance.ScheduleAction(StartBallMovement, 0.05f);
    }

    /// <summary>
    /// Needs _movingBall set. It leaves _isPushOffPending and the distance joint untouched.
    /// </summary>
    public void ResetCurrentStep()
    {
        _movingBall.EventMovingCollision -= OnBallCollisionDetected;
        _movingBall.EventTriggerExit -= EventOnMovingTriggerExit;
        _movingBall.EventTrigger -= EventOnMovingTrigger;
        _characterAlignController.Reset();
        _isStarted = false;
    }

    public void Tick()
    {
        // The align controller ticks every frame; its own flag decides whether anything changes.
        _characterAlignController.Tick();
        if (_isStarted && _isChangingDistanceActive)
        {
            ChangeDistanceTick();
        }
    }

    /// <summary>
    /// Any trigger exit turns distance changing on, whatever the collider. An aligning point's
    /// panel is marked TouchedEnd unless it is the panel being pushed from.
    /// </summary>
    private void EventOnMovingTriggerExit(CharacterBall ball, Collider2D collider)
    {
        AligningPoint alignPoint = collider.GetComponent<AligningPoint>();
        if (alignPoint != null)
        {
            PanelCharacterHandler panel = alignPoint.transform.parent.GetComponentInParent<PanelCharacterHandler>();
            if (panel != _repulsionPanel)
            {
                alignPoint.transform.parent.GetComponentInParent<PanelCharacterHandler>().ChangePanelState(PanelState.TouchedEnd);
            }
            ball.DeactivateEyesSpringEffect();
        }
        _isChangingDistanceActive = true;
    }

    private void EventOnMovingTrigger(CharacterBall ball, Collider2D collider)
    {
        AligningPoint alignPoint = collider.GetComponent<AligningPoint>();
        if (alignPoint != null)
        {
            // Reaching a point stops stretching and resets the multiplier, which stops the stretch
            // sounds. StepStart then plays once before the idle loop, Fly for an immortal ball.
            _isChangingDistanceActive = false;
            StepMultiplier = 0;
            string idleAnimationName = ball.IsImmortal ? "Fly" : "StepIdle";
            ball.Body.ActiveBallType.PlayAnimation("StepStart", false, 1f, 0, (animation, index, loopCount) => { 
                ball.Body.ActiveBallType.PlayAnimation(idleAnimationName, true, 1f, 0, null); });
            ball.ActivateEyesSpringEffect();
            return;
        }
        PanelCharacterHandler panel = collider.GetComponent<PanelCharacterHandler>();
        // Only a usual panel, touched through its box collider by a mortal ball, is marked
        // TouchedStart.
        if (panel != null 
            && !ball.IsImmortal 
            && collider is BoxCollider2D 
            && panel.PanelType == PanelType.Usual)
        {
           panel.ChangePanelState(PanelState.TouchedStart);
        }
    }

    private void OnBallCollisionDetected(CharacterBall ball, Collision2D collision)
    {
        PanelCharacterBody body = collision.gameObject.GetComponent<PanelCharacterBody>();
        if (body == null)
        {
            return;
        }

        // Updated on every panel-body hit, including the rejected ones below, so the next Made
        // starts from it.
        _lastCollidedPanel = body.gameObject.GetComponentInParent<PanelCharacterHandler>();
        int directionSign = (int)_character.MovementHandler.Direction;

        // Only a panel strictly ahead ends the step. With the cast sign 1 and repulsion panel
        // number 3, panels 2 or 3 are skipped and panel 4 passes; with -1 the order reverses.
        if (_repulsionPanel != null 
            && _repulsionPanel.PanelInfo.Number * directionSign >= _lastCollidedPanel.PanelInfo.Number * directionSign)
        {
            return;
        }

        // Ending the step unhooks everything Made hooked and swaps the roles before EventWasMade
        // fires.
        if (_isStarted && ball == _movingBall && _lastCollidedPanel != _repulsionPanel)
        {
            _movingBall.DistanceJoint.enabled = false;
            _movingBall.EventMovingCollision -= OnBallCollisionDetected;
            _character.SwapBallsRoles();
            _characterAlignController.Reset();
            _isStarted = false;
            _movingBall.EventTriggerExit -= EventOnMovingTriggerExit;
            _movingBall.EventTrigger -= EventOnMovingTrigger;
            EventWasMade.SafeInvoke(_lastCollidedPanel, _repulsionPanel);
        }
    }

    private void StartBallMovement()
    {
        _isPushOffPending = false;
        _isStarted = true;
        // The impulse uses the panel's rotation at launch time, not at the moment Made was called.
        CalcImpulseForceVector(ref _impulseVector, _repulsionPanel, _impulseForce, StepDirection);
        // Clearing AlignPoint lets the ball leave the point it was held on.
        _movingBall.AlignPoint = null;

        _movingBall.rigidbody2D.AddForce(_impulseVector, ForceMode2D.Impulse);
    }

    public static void CalcImpulseForceVector(ref Vector2 impulseForceVector, PanelCharacterHandler relativePanel, float impulseForce, Movement.DirectionType direction)
    {
        float xForce, yForce;

        if (relativePanel != null)
        {
            // The angle is mirrored for Direct. For example, a Direct step from a panel at 0°
            // gives 360°, so the impulse is (0, impulseForce) straight up.
            double panelRotationAngle = direction == Movement.DirectionType.Direct
                ? 360f - relativePanel.transform.eulerAngles.z
                : relativePanel.transform.eulerAngles.z;
            panelRotationAngle = CzMathUtils.ConvertDegreesToRadians(panelRotationAngle);
            // For a non-Direct step from a panel at 30° with force 30, x is 15 times the direction
            // value and y is about 25.98. A null panel gives (0, impulseForce).
            xForce = (int) direction * impulseForce * (float)Math.Sin(panelRotationAngle);
            yForce = impulseForce * (float)Math.Cos(panelRotationAngle);
        }
        else
        {
            xForce = 0;
            yForce = impulseForce;
        }

        impulseForceVector.Set(xForce, yForce);
    }

    public void ChangeDistanceTick()
    {
        var futurePointStepDistance = _posibleStepDistancePoints[Math.Min(StepMultiplier,_maxDistanceMultiplier-1)];        
        // smoothTime is the distance coefficient and the speed cap is _changingDistanceMaxSpeed,
        // so the distance eases toward the target without jumping.
        Distance = Mathf.SmoothDamp(Distance, futurePointStepDistance, ref _changingDistanceSpeed, _changingDistanceCoeficient, _changingDistanceMaxSpeed);
    }

    /// <summary>
    /// The list order sets which distance each multiplier selects. An empty list makes MinDistance
    /// and ChangeDistanceTick throw.
    /// </summary>
    public void UpdateStepDistancesByTargetPositions(List<Vector3> posibleTargetPositions)
    {
        _posibleStepDistancePoints.Clear();
        foreach (var targetPosition in posibleTargetPositions)
        {
            // Each distance is measured from the jogging ball's current position.
            var distance = (_character.JoggingBall.transform.position - targetPosition).magnitude;
            _posibleStepDistancePoints.Add(distance);
        }
    }

    public PlayerCharacterStepAligningController CharacterAlignController
    {
        get { return _characterAlignController; }
    }

    private float Distance
    {
        get
        {
            return _distanceCurr;
        }
        set
        {
            // Both balls' joints and the cached value are kept equal.
            _character.MovingBall.DistanceJoint.distance = value;
            _character.JoggingBall.DistanceJoint.distance = value;
            _distanceCurr = value;
        
        }
    }

    /// <summary>
    /// First() throws when the list is empty.
    /// </summary>
    public float MinDistance { get { return _posibleStepDistancePoints.First(); } }
    public float MaxDistance { get; private set; }
    public int MaxDistanceMultiplier { get { return _maxDistanceMultiplier; } }
    public float ImpulseForce { get { return _impulseForce; } }

    public int StepMultiplier
    {
        get { return _stepMultiplier;  }
        set
        {
            // Lowering the value stops both stretch sounds. Rising to exactly 1 starts the
            // one-step sound, and any value above 1, even an unchanged one, starts the two-step
            // sound unless it is already playing.
            if (value < _stepMultiplier)
            {
                ServicesLocator.AudioService.Stop("strech_one_step");
                ServicesLocator.AudioService.Stop("strech_two_steps");
            }
            else
            {
                if (value == 1 && value > _stepMultiplier)
                {
                    if (!ServicesLocator.AudioService.IsPlaying("strech_one_step"))
                    {
                        ServicesLocator.AudioService.Play("strech_one_step");
                    }
                }
                else if (value > 1)
                {
                    if (!ServicesLocator.AudioService.IsPlaying("strech_two_steps"))
                    {
                        ServicesLocator.AudioService.Play("strech_two_steps");
                    }
                }
            }
            // Every assignment records the previous value, even an unchanged one. For example,
            // going from 0 to 2 plays the two-step sound and leaves the last multiplier at 0.
            _lastStepMultiplier = _stepMultiplier;
            _stepMultiplier = value;
        }
    }

    public PanelCharacterHandler LastRepulsionPanel { get { return _lastRepulsionPanel; } }
    public StepVariation ControlVariation { get { return _controlVariation; } set { _controlVariation = value; } }
    public Movement.DirectionType StepDirection { get; private set; }
    public int LastStepMultiplier { get { return _lastStepMultiplier; } }
}
