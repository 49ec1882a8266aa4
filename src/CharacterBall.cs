/*
 * Drives a player character's 2D physics ball. Awake adds five SpringJoint2D components: three
 * aligning springs and two balance-angle springs. They stay disabled until AlignPoint is given a
 * non-null AligningPoint, which also connects them to its bodies. Each physics step, FixedUpdate
 * turns the rigidbody toward a target angle that is blended with the velocity direction. Setting
 * Type switches mass, drag and the influence area between jogging and moving. Collisions and
 * triggers are forwarded to the public Action fields. The static factories create the ball from a
 * prefab, apply the type, then overwrite gravity scale and drag.
 */
using System;
using System.Collections.Generic;
using Assets.Game.Scripts.Services;
using UnityEngine;

[Serializable]
public class CharacterBall : MonoBehaviour
	{
	    /// <summary>
	    /// Jogging makes the ball heavy (mass 1000, drag 1000) with the influence area hidden.
	    /// Moving makes it light (mass 1, drag 0) with the area shown; see SetSettingsByType.
	    /// </summary>
	    public enum BallMovingType
        {
            Jogging,
            Moving
        }

        public Action<CharacterBall, Collision2D> EventMovingCollision;
        public Action<CharacterBall, Collider2D> EventTrigger;
        public Action<CharacterBall, Collider2D> EventTriggerExit;

        private const string BallPrefabPath =
            "Prefabs/Characters/PlayerCharacter/DefaultBoys/DefaultBoysPlayerCharacterBall";

        [SerializeField] private GameObject _centerPoint;
        [SerializeField] private Transform _leftBalanceAnglePoint;
        [SerializeField] private Transform _rightBalanceAnglePoint;
        [SerializeField] private List<CharacterEye> _eyesList;

        [SerializeField] private PlayerCharacterBody _body;

        /// <summary>
        /// Target rotation in degrees that FixedUpdate steers toward when the ball is slow; set
        /// through SetTargetUpDir.
        /// </summary>
        private float _targetUpDir = 0;
        private float _targetAngleSpeed = 0;
        private DistanceJoint2D _distanceJoint;
        private AligningPoint _alignPoint;
        private SpringJoint2D _deadJoint;

        private Rigidbody2D _rigidBodyComponent;

        [SerializeField] private float _angleBalanceFrequency = 1.2f;
        [SerializeField] private float _alignFrequency = 1.5f;

        private const float CenterAligningPointMultiplier = 1.2f;

        private BallMovingType _type = BallMovingType.Moving; //default type
        /// <summary>
        /// Sign of the 45-degree tilt in FixedUpdate: with 1 the velocity angle is offset by -45,
        /// with -1 by +45.
        /// </summary>
        private float _directionCoef = 1f;

        private const int JoggingBallMass = 1000;
        private const int JoggingBallLinerDrag = 1000;

        private const int MovingBallMass = 1;
        private const int MovingBallLinerDrag = 0;

        [SerializeField] private GameObject _influenceAreaGameObject;

        /// <summary>
        /// Smooth time passed to SmoothDampAngle; larger values make the rotation follow the target
        /// more slowly.
        /// </summary>
        private float _targetAngleSpeedDamping = 0.5f;

        public Vector3 Position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, value.z); }
        }

        public DistanceJoint2D DistanceJoint
        {
            // Looks up an existing DistanceJoint2D once and caches it; it does not add one.
            get { return _distanceJoint ?? ( _distanceJoint = gameObject.GetComponent<DistanceJoint2D>() );}
        }

        public Vector3 CenterPointPos
        {
            get { return _centerPoint.transform.position; }
        }

        public BallMovingType Type
        {
            get { return _type; }
            set
            {
                // Mass, drag, the influence area and, for Moving, the eye springs are applied
                // before the stored type changes.
                SetSettingsByType(value);
                _type = value;
            }
        }

        public SpringJoint2D LeftAligningJoint { get; private set; }

        public SpringJoint2D RightAligningJoint { get; private set; }

        public SpringJoint2D CenterAligningJoint { get; set; }

        public SpringJoint2D DeadJoint
        {
            // The first access adds a new SpringJoint2D to the object; later accesses reuse that
            // same joint.
            get { return _deadJoint ?? ( _deadJoint = gameObject.AddComponent<SpringJoint2D>() ); }
        }

        public SpringJoint2D RightBalanceAngleJoint { get; private set; }

        public SpringJoint2D LeftBalanceAngleJoint { get; private set; }

        public float AligningFrequency
        {
            get { return LeftAligningJoint.frequency; }
            set
            {
                // The center spring runs 1.2 times faster than the sides, so a value of 1.5 gives
                // the center 1.8. The getter returns only the left frequency.
                CenterAligningJoint.frequency = value * CenterAligningPointMultiplier;
                LeftAligningJoint.frequency = RightAligningJoint.frequency = value;
            }
        }

        public AligningPoint AlignPoint
        {
            get { return _alignPoint; }
            set
            {
                _alignPoint = value;
                // Null turns off all five aligning and balance springs, and any other value turns
                // them on.
                this.LeftAligningJoint.enabled = this.CenterAligningJoint.enabled = this.RightAligningJoint.enabled =
                    this.LeftBalanceAngleJoint.enabled =
                        RightBalanceAngleJoint.enabled = _alignPoint != null;

                if (_alignPoint != null)
                {
                    CenterAligningJoint.connectedBody = _alignPoint.CenterAligningObject;
                    LeftAligningJoint.connectedBody = LeftBalanceAngleJoint.connectedBody =
                        _alignPoint.LeftAligningObject;
                    RightAligningJoint.connectedBody = RightBalanceAngleJoint.connectedBody =
                        _alignPoint.RightAligningObject;
                }
            }
        }

        public Color Color
        {
            // Uses the first SpriteRenderer found on this object or its children, looked up again
            // on every access.
            get { return GetComponentInChildren<SpriteRenderer>().color; }
            set { GetComponentInChildren<SpriteRenderer>().color = value; }
        }

        public PlayerCharacterBody Body
        {
            get { return _body; }
        }

        public bool IsImmortal { get; set; }

        public Rigidbody2D rigidbody2D
        {
            get
            {
                return this._rigidBodyComponent ??
                       (this._rigidBodyComponent = GetComponent<Rigidbody2D>());
            }
        }

	    public void Awake()
	    {
	        LeftAligningJoint = gameObject.AddComponent<SpringJoint2D>();
	        RightAligningJoint = gameObject.AddComponent<SpringJoint2D>();
	        CenterAligningJoint = gameObject.AddComponent<SpringJoint2D>();
	        RightBalanceAngleJoint = gameObject.AddComponent<SpringJoint2D>();
	        LeftBalanceAngleJoint = gameObject.AddComponent<SpringJoint2D>();

	        // Balance springs are anchored at the two marker points and use distance 0, so each
	        // marker is pulled onto its connected body.
	        LeftBalanceAngleJoint.anchor = _leftBalanceAnglePoint.localPosition;
	        RightBalanceAngleJoint.anchor = _rightBalanceAnglePoint.localPosition;
            
	        LeftAligningJoint.frequency = 
                RightAligningJoint.frequency = 
                CenterAligningJoint.frequency = _alignFrequency;
            
	        LeftBalanceAngleJoint.frequency = RightBalanceAngleJoint.frequency = _angleBalanceFrequency;
	        LeftBalanceAngleJoint.distance = RightBalanceAngleJoint.distance = 0f;

	        // Goes through the AlignPoint setter, which disables all five springs until an align
	        // point is assigned.
	        AlignPoint = null;
            //default BallType
	        _body.Init(BallType.Usual);
            
	    }

        private void FixedUpdate()
        {
            var targetSpeedAngle = this._targetUpDir;
            var dirAngle = this._targetUpDir;

            // Above 1 unit per second, the target is blended toward the travel direction. Example:
            // target 0, coefficient 1, velocity (0,10) gives 90+90-45=135 degrees and a blend
            // factor of 10/30≈0.33, so the target becomes about 45. From 30 units per second the
            // travel direction is used fully.
            if (this.rigidbody2D.velocity.sqrMagnitude > 1f)
            {
                dirAngle = Mathf.Atan2(rigidbody2D.velocity.y, rigidbody2D.velocity.x) * Mathf.Rad2Deg + 90f -
                                  45f * this._directionCoef;
                targetSpeedAngle = Mathf.LerpAngle(targetSpeedAngle, dirAngle,
                    Mathf.Clamp01(rigidbody2D.velocity.magnitude / 30f));
            }

            // _targetAngleSpeed carries SmoothDampAngle's angular velocity between steps. The
            // infinite maximum speed means only the smooth time limits the turn.
            rigidbody2D.rotation = Mathf.SmoothDampAngle(rigidbody2D.rotation, targetSpeedAngle,
                ref this._targetAngleSpeed,
                this._targetAngleSpeedDamping, float.PositiveInfinity, Time.fixedDeltaTime);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Only a Moving ball reports collisions; a Jogging ball stays silent.
            if (Type == BallMovingType.Moving)
            {
                EventMovingCollision.SafeInvoke(this, collision);
            }
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            EventTrigger.SafeInvoke(this, collider);
        }

        void OnTriggerExit2D(Collider2D collider)
        {
            EventTriggerExit.SafeInvoke(this, collider);
        }

        public void ChangeTypeAsync(BallType type, float transAnimationTimeScale = 1f, Action<CharacterBall, BallType> callback = null)
        {
            // The body switches type first. For Immortal, the callback is deferred until the
            // lambda passed with the Transform animation runs, which then loops Fly. Every other
            // type calls back at once. This method sets IsImmortal but never clears it.
            this.Body.ChangeType(type);
            switch (type)
            {
                    case BallType.Immortal:
                        ServicesLocator.AudioService.PlaySound("immortal_effect");
                        IsImmortal = true;
                        this.Body.ActiveBallType.PlayAnimation("Transform", false, transAnimationTimeScale, 0,
                            (state, trackIndex, loopCount) =>
                            {
                                this.Body.ActiveBallType.PlayAnimation("Fly", true);
                                callback.SafeInvoke(this, type);
                            });
                        break;
                        default:
                        callback.SafeInvoke(this, type);
                        break;
            }
            
        }

        public static CharacterBall Instantiate(BallMovingType type, GameObject parent = null)
        {
            var ball = CzUnityUtils.InstantiateObjectByPrefabPath<CharacterBall>(BallPrefabPath);
            ball.Type = type;

            // Gravity scale and drag are set after Type, so drag ends at 0 even for Jogging, which
            // keeps mass 1000. SetDefautltSettings restores the type's drag.
            ball.rigidbody2D.gravityScale = 1f;
            ball.rigidbody2D.drag = 0f;

            if (parent != null)
            {
                ball.transform.parent = parent.transform;
            }

            return ball;
        }

	    public static CharacterBall InstantiateByPrefab(GameObject prefabObject, BallMovingType type,
	        GameObject parent = null)
	    {
	        var ball = CzUnityUtils.InstantiateObjectByPrefab<CharacterBall>(prefabObject);

	        ball.Type = type;
            
	        ball.rigidbody2D.gravityScale = 1f;
	        ball.rigidbody2D.drag = 0f;

	        if (parent != null)
	        {
	            ball.transform.parent = parent.transform;
	        }

	        return ball;
	    }

        public void ChangeInfluenceAreaDirrection()
        {
            // A half turn around z; calling it twice restores the original facing.
            _influenceAreaGameObject.transform.Rotate(0,0,180);
        }

	    public void ChangeInfluenceAreaRadius(float radius)
	    {
	        // The area's first Collider2D must be a CircleCollider2D. Otherwise the cast gives
	        // null and the radius assignment throws.
	        var collider = _influenceAreaGameObject.GetComponent<Collider2D>() as CircleCollider2D;
	        collider.radius = radius;
	    }

        public void SetDefautltSettings()
        {
            // Reapplies mass, drag and the area state for the current type, for example after the
            // factories reset drag.
            SetSettingsByType(_type);
        }

	    public void ActivateEyesSpringEffect()
	    {
            _eyesList.ForEach((eye) => eye.ActivateSpringEffect());
	    }

	    public void DeactivateEyesSpringEffect()
	    {
            _eyesList.ForEach((eye) => eye.DeactivateSpringEffect());
	    }

	    public void ActivateDeadMode()
	    {
            // The skeleton animation is reset before the eyes switch to or from their dead
            // sprites.
            Body.ActiveBallType.SkeletonAnimation.Reset();
            _eyesList.ForEach((eye) => eye.ActivateDeadMode());
	    }

	    public void DeactivateDeadMode()
	    {
            Body.ActiveBallType.SkeletonAnimation.Reset();
            _eyesList.ForEach((eye) => eye.DeActivateDeadMode());
	    }

        public void SetTargetUpDir(float dir, float damping = -1f)
        {
            this._targetUpDir = dir;
            // A damping of 0 or less, including the default -1, keeps the current smooth time.
            if (damping > 0)
            {
                _targetAngleSpeedDamping = damping;
            }
        }

        public void SetDirection(float dir)
        {
            this._directionCoef = dir;
        }

        private void SetSettingsByType(BallMovingType type)
        {
            switch (type)
            {
                case BallMovingType.Jogging:
                    _influenceAreaGameObject.SetActive(false);

                    rigidbody2D.mass = JoggingBallMass;
                    rigidbody2D.drag = JoggingBallLinerDrag;

                    break;
                case BallMovingType.Moving:

                    _influenceAreaGameObject.SetActive(true);

                    rigidbody2D.mass = MovingBallMass;
                    rigidbody2D.drag = MovingBallLinerDrag;

                    // Switching to Moving also freezes the eyes' springs and snaps them back to
                    // their rest positions.
                    DeactivateEyesSpringEffect();

                    break;
                // Reached only with a value outside the two named members, such as a cast integer.
                default:
                    Assert.Log("Undefined ball type: " + type);
                    break;
            }

        }

        /// <summary>
        /// These armor hooks do nothing here; subclasses override them.
        /// </summary>
        public virtual void ShowArmor()
        {  
        }

        public virtual void BoomArmor()
        {
        }

        public virtual void HideArmor()
        {     
        }

    }
