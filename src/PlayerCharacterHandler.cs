/*
 * Sets up and drives a two-ball player character: one ball is the jogging ball and the other the
 * moving ball. Init runs the Movement setup first, because the ball and link setup read its
 * MinStepDistance and StepController. It then starts the state machine in DontExist and picks a
 * Hero subclass from the serialized character type. Tick redraws the line between the balls each
 * frame. The State_Enter, State_Update and State_Exit methods are bound by name to
 * PlayerCharacterState values, and their transitions start and stop movement, kill, revive and
 * swap the balls.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using MonsterLove.StateMachine;

using Assets.Game.Scripts.Characters.PlayerCharacter;

/// <summary>
/// Описывает поведение персонажа и его состояние
/// </summary>
[Serializable]
public class PlayerCharacterHandler : MonsterLove.StateMachine.StateMachineBehaviour, ITickable {
	private const string PrefabPath = "Prefabs/Characters/PlayerCharacter/PlayerCharacter";

	[SerializeField]
	private string				  _characterId = string.Empty;
	[SerializeField]
	private PlayerCharacterType   _characterType;
	[SerializeField]
	private List<CharacterBall>   _characterBallPrefabs;
	[SerializeField]
	private Vector2				  _linkWidthInterwal = new Vector2(1.4f, 0.4f);
	[SerializeField]
	private LineRenderer          _linkBetweenBalls;
	[SerializeField]
	private Vector3               _linkOffset = new Vector3(0, 0, 1f);
	/// <summary>
	/// Index 0 colours a link end whose ball is mortal, and index 1 colours an end whose ball is
	/// immortal.
	/// </summary>
	[SerializeField]
	private Color[]               _linkColors = new Color[] { new Color(0, 0, 0), new Color(.8f, .8f, .8f) };
	/// <summary>
	/// InitLinkBetweenBalls overwrites these values. Element 0 is the length at which the link is
	/// widest, and element 1 is the extra length over which it narrows to its minimum width.
	/// </summary>
	[SerializeField]
	private float[]               _linkLenghts = new float[] { 0, 1f };

	public Hero                   hero;
	public HeartsStorage          HeartsStorage;

	private Movement              _movementHandler;

	public event Action<FieldObjectEffectBase, bool> EventEffectApplaingComplited;
    public event Action<PlayerCharacterState> EventStateChanged;
    #region Public properties

    public CharacterBall MovingBall { get; private set; }
	public CharacterBall JoggingBall { get; private set; }
	/// <summary>
	/// Fetches the Movement component on first access and caches it in _movementHandler.
	/// </summary>
	public Movement MovementHandler { get { return _movementHandler ?? (_movementHandler = gameObject.GetComponent<Movement>()); } }
	
	public double AbsAngleBetweenBalls
    {
		get { return CzMathUtils.CalcAbsAngle((Vector2)JoggingBall.CenterPointPos, (Vector2)MovingBall.CenterPointPos); }
	}

	/// <summary>
	/// This property is write-only and gives both balls the same gravity scale.
	/// </summary>
	public float GravityScale { set { MovingBall.rigidbody2D.gravityScale = value; JoggingBall.rigidbody2D.gravityScale = value; } }

	/// <summary>
	/// This value is only valid after Init has called Initialize.
	/// </summary>
	public PlayerCharacterState CharacterState { get { return (PlayerCharacterState)GetState(); } }
	public string CharacterId { get { return _characterId; } }
	#endregion Public properties

	#region Public methods
	public void Init(float minStepDistanse) {
        MovementHandler.Init(this, minStepDistanse, true);
		
		InitBalls();
		InitLinkBetweenBalls();
		
		Initialize<PlayerCharacterState>();
		ChangeCharacterState(PlayerCharacterState.DontExist);

        switch (_characterType) {
            case PlayerCharacterType.AntiTurns:
                hero = new AntiTurnsHero();
                break;
            case PlayerCharacterType.ArmorBrothers:
                // The hero is created after InitBalls, so this constructor receives the balls that
                // were already found.
                hero = new ArmorBrothersHero(JoggingBall, MovingBall);
                break;
            case PlayerCharacterType.Shamans:
                hero = new ShamansHero(this);
                break;
            case PlayerCharacterType.HeartAutoCollector:
                hero = new HeartEaterHero();
                break;
            case PlayerCharacterType.HeartGrower:
                hero = new HeartGrowerHero();
                break;
            default:
                hero = new Hero();
                break;
        }

        if (!(hero is ShamansHero)) {
            ShamansHero.Hide();
        }

        // Each call to Init replaces the storage with a new, empty HeartsStorage.
        HeartsStorage = new HeartsStorage();
    }
    
    private void InitBalls() {
		var characters = GetComponentsInChildren<CharacterBall>().ToList();
		
        // A child ball of each role must exist, because a null result here makes the lines below
        // throw.
        JoggingBall = characters.Find(ball => ball.Type == CharacterBall.BallMovingType.Jogging);
        MovingBall = characters.Find(ball => ball.Type == CharacterBall.BallMovingType.Moving);
        
        // Shifts the jogging ball MinStepDistance along x from the position where it was placed.
        JoggingBall.transform.position = new Vector3(JoggingBall.transform.position.x + MovementHandler.MinStepDistance, JoggingBall.transform.position.y, JoggingBall.transform.position.z);

        MovingBall.DistanceJoint.distance = JoggingBall.DistanceJoint.distance = MovementHandler.MinStepDistance;

        // The influence radius is MinStepDistance times MaxDistanceMultiplier, so a step of 2 with
        // a multiplier of 1.5 gives a radius of 3.
        characters.ForEach(ball => ball.ChangeInfluenceAreaRadius(MovementHandler.MinStepDistance * MovementHandler.StepController.MaxDistanceMultiplier));
    }
    
    private void InitLinkBetweenBalls() {
		_linkBetweenBalls.SetVertexCount(2);
		
		_linkLenghts[0] = MovementHandler.MinStepDistance;
		// With a step of 2 and a multiplier of 1.5, the values are [0]=2 and [1]=1, so in Tick the
		// link is widest at distance 2 and narrowest at distance 3.
		_linkLenghts[1] = MovementHandler.MinStepDistance * (MovementHandler.StepController.MaxDistanceMultiplier - 1);

        // Activating the link object is deferred to the next tick through DelaysManager.
        SingletonGameObject<DelaysManager>.Instance.NextTickAction(() => {
            _linkBetweenBalls.gameObject.SetActive(true);
        }, true);
	}
	
	public void DeInit() {
		DeInitBalls();
		MovementHandler.DeInit();
	}
	
	private void DeInitBalls() {
		MovingBall.DeadJoint.enabled = JoggingBall.DeadJoint.enabled = false;
	}

	/// <summary>
	/// If there is only one prefab, both balls come from it. Each ball's distance joint is
	/// connected to the other ball's body. InitBalls looks for the balls among the children, so
	/// they must exist there before Init runs.
	/// </summary>
	public virtual void InstantiateBalls() {
        Assert.Test(!(_characterBallPrefabs.Count == 0), "Havn't been setting balls for character with id: " + CharacterId);
        var firstBallPrefab = _characterBallPrefabs.First().gameObject;
        var secondballPrefab = (_characterBallPrefabs.Count == 1)
                                    ? firstBallPrefab
                                    : _characterBallPrefabs[1].gameObject;

        var joggingBall = CharacterBall.InstantiateByPrefab(firstBallPrefab, CharacterBall.BallMovingType.Jogging, gameObject);
        var movingBall = CharacterBall.InstantiateByPrefab(secondballPrefab, CharacterBall.BallMovingType.Moving, gameObject);

        joggingBall.DistanceJoint.connectedBody = movingBall.rigidbody2D;
        movingBall.DistanceJoint.connectedBody = joggingBall.rigidbody2D;
    }
    #endregion Public methods

    public void Tick() {
		Vector3 joggingPosition = JoggingBall.transform.position;
		Vector3 movingPosition = MovingBall.transform.position;
		float distance = (movingPosition - joggingPosition).magnitude;
		
		// The correction pulls each end 0.85 units inward along the line between the ball
		// positions, so the link starts and ends inside the balls rather than at their centres.
		Vector3 correction = ((movingPosition - joggingPosition) / distance) * 0.85f;
		_linkBetweenBalls.SetPosition(0, joggingPosition + correction + _linkOffset);
		_linkBetweenBalls.SetPosition(1, movingPosition - correction + _linkOffset);
		
		_linkBetweenBalls.SetColors(_linkColors[JoggingBall.IsImmortal ? 1 : 0], _linkColors[MovingBall.IsImmortal ? 1 : 0]);
		
		var t = (distance - _linkLenghts[0]) / _linkLenghts[1];
		// Mathf.Lerp clamps t to the range 0 to 1. Below _linkLenghts[0] the link keeps the x
		// width, and beyond _linkLenghts[0] plus _linkLenghts[1] it keeps the y width.
		float width = Mathf.Lerp(_linkWidthInterwal.x, _linkWidthInterwal.y, t); 
		_linkBetweenBalls.SetWidth(width, width);
    }

	public void ChangeBallsInfluenceAreaDirrections() {
		JoggingBall.ChangeInfluenceAreaDirrection();
		MovingBall.ChangeInfluenceAreaDirrection();
	}

    /// <summary>
    /// The hero decides for each effect separately. An accepted effect reports back through
    /// OnApplyigEffectComplited, while each rejected effect sets the panel to Touched.
    /// </summary>
    public void ApplyEffects(PanelCharacterHandler panel, List<FieldObjectEffectBase> effects) {
        foreach (FieldObjectEffectBase effect in effects) {
            if (hero.NeedEffect(panel, effect, this)) {
                effect.Apply(panel, this, OnApplyigEffectComplited);
            } else {
                panel.ChangePanelState(PanelState.Touched);
            }
        }
    }

    public void Respawn(Vector3 respawnPoint)
    {
        // The state changes first, so Respawn_Enter registers the jogging ball before the
        // character is moved.
        ChangeCharacterState(PlayerCharacterState.Respawn);
        transform.localPosition = new Vector3(respawnPoint.x, respawnPoint.y, respawnPoint.z);
    }

    public void SwapBallsRoles()
    {
        var formerJoggingBall = JoggingBall;
        JoggingBall = MovingBall;
        MovingBall = formerJoggingBall;

        // Each ball's Type is updated so that it matches the ball's new role.
        JoggingBall.Type = CharacterBall.BallMovingType.Jogging;
        MovingBall.Type = CharacterBall.BallMovingType.Moving;

        hero.SwapBallsRoles();
    }

	#region States "Stay->Revive"
	public void ChangeCharacterState(PlayerCharacterState state) { ChangeState(state); }

	private void Respawn_Enter() {
		MovementHandler.StepController.CharacterAlignController.Register(JoggingBall);
	}
	
	private void Respawn_Exit() {
		MovingBall.DeactivateEyesSpringEffect();
		JoggingBall.DeactivateEyesSpringEffect();
	}
	
	private void Stay_Enter() {
		JoggingBall.SetDefautltSettings();
        MovingBall.SetDefautltSettings();
		
		// Movement is only stopped when it has been started.
		if (MovementHandler.IsStarted) {
			MovementHandler.StopMovement();
		}

        EventStateChanged.SafeInvoke(CharacterState);
    }
	
	private void Move_Enter() {
		MovementHandler.StartMovement();
	}
	
	private void Move_Update() {
		MovementHandler.Tick();
	}
	
	private void Move_Exit() {
		MovementHandler.StopMovement();
	}
	
	private void Dead_Enter() {
		// Dead passes straight through to Stay. Stay_Enter resets both balls and raises
		// EventStateChanged before the jogging ball enters dead mode.
		ChangeCharacterState(PlayerCharacterState.Stay);
        JoggingBall.ActivateDeadMode();
    }
	
	private void Dead_Update() {
	}
	
	private void Dead_Exit() {
	}
	
	private void Revive_Enter() {
		MovingBall.DeactivateDeadMode();

        if (hero is ShamansHero) {
            (hero as ShamansHero).Restart();
        }

        // Only the moving ball's change has a callback, so the rest of the revive sequence waits
        // for that ball. Both balls are given the same 1f argument.
        JoggingBall.ChangeTypeAsync(BallType.Immortal, 1f, null);
		MovingBall.ChangeTypeAsync(BallType.Immortal, 1f, (ball, ballType) =>{
            // Movement is re-initialised with the same step distance, the dead joints are disabled
            // and the roles are swapped. Listeners then receive whatever state is current at that
            // moment.
            MovementHandler.Init(this, MovementHandler.MinStepDistance, false);
            DeInitBalls();
            SwapBallsRoles();
            EventStateChanged.SafeInvoke(CharacterState);
        });
    }
	
	private void Revive_Update() {
	}
	
	private void Revive_Exit() {
	}
	#endregion States "Stay->Revive"

	/// <summary>
	/// Re-raises the completion of an effect to subscribers of EventEffectApplaingComplited.
	/// </summary>
	private void OnApplyigEffectComplited(FieldObjectEffectBase effect, bool isSuccessfull) {
        EventEffectApplaingComplited.SafeInvoke(effect, isSuccessfull);
    }
}
