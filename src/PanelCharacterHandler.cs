/*
 * Drives one panel character: it loads from a prefab, applies a PanelInfo record for position,
 * angle and type, and runs an animation state machine whose entry handlers start Spine animations
 * and whose completion callback moves one-shot states on to the next. Touch triggers from the body
 * add and remove influence colliders, which switch the panel between a full physics mode (joints
 * on, dynamic bodies) and a cheap kinematic simple mode. Heart panels have a lazily created Heart
 * helper. Two ambient sounds share static flags across all panels, so their timers run once per
 * game rather than once per panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Spine;
using UnityEngine;
using Assets.Game.Scripts.Services;
using AnimationState = Spine.AnimationState;


/// <summary>
/// Unity's serializer keeps only the _panelType field of this class, because it does not serialize
/// properties; the other values live only in the properties.
/// </summary>
[Serializable]
public class PanelInfo
{
    public int Number { get; set; }
    [XmlArrayItem("Type")]
    [SerializeField] private PanelType _panelType;

    public PanelType Type
    {
        get
        {
            return _panelType;
        }
        set
        {
            _panelType = value;
        }
    }

    public GivenSubjectType GivenSumbjectType { get; set; }

	public TutorialAreaType TutorialAreaType { get; set; }

    public float PanelAngle { get; set; }

    public Vector2 GlobalPosition { get; set; }

    public PanelInfo()
    {
    }

    /// <summary>
    /// Copies all six values, so the copy can be edited or stored without changing the panel that
    /// owns the original.
    /// </summary>
    public PanelInfo(PanelInfo panelInfo)
    {
        Type = panelInfo.Type;
        PanelAngle = panelInfo.PanelAngle;
        GlobalPosition = panelInfo.GlobalPosition;
        Number = panelInfo.Number;
		TutorialAreaType = panelInfo.TutorialAreaType;
        GivenSumbjectType = panelInfo.GivenSumbjectType;
    }
}

/// <summary>
/// The State_Enter, State_Update and State_Exit handlers below are grouped by PanelState.
/// Initialize&lt;PanelState&gt;() in Start must run before the first ChangePanelState.
/// </summary>
public class PanelCharacterHandler : FieldObject
{
    public const string PanelPrefabName = "Panel";
    public const string PanelPrefabPath = "Prefabs/Characters/Panels/Panel";
    public const string InfluenceAreaTag = "CharacterBallInfluence";
	
    public Heart heart;    
    [SerializeField] 
    private HeartMonobehaviour heartMonobehaviour;
    public event Action<PanelCharacterHandler> EventStateAnimationComplited;

    [SerializeField]
    private PanelInfo _panelInfo = new PanelInfo();
    [SerializeField]
    private PanelCharacterArm _leftArm;
    [SerializeField]
    private PanelCharacterArm _rightArm;    
    [SerializeField]
    private PanelCharacterBody _body;
    [SerializeField]
    private BoxCollider2D _touchCollider;
    [SerializeField]
    private ParticleSystem _particlesHeart;


    /// <summary>
    /// Does nothing until InitHeart has created the heart. It only moves a Heart panel whose heart
    /// is in Growing on to GrowUp, and plays the sound just for that change.
    /// </summary>
    public void NeedHeartUp()
    {
        if (heart != null)
        {
            if (_panelInfo.Type == PanelType.Heart && heart.State == HeartMonobehaviour.AnimationType.Growing)
            {
                heart.Init(true, HeartMonobehaviour.AnimationType.GrowUp);
                ServicesLocator.AudioService.PlaySound("heartGrowUp"); 
            }
        }
    }

    private enum ActiveMode { Simple, Full }
    private ActiveMode _activeMode;
    /// <summary>
    /// Static, so one flag serves every panel. A scheduled callback sets it, and the first panel
    /// that plays the sound clears it again by restarting the timer.
    /// </summary>
    private static bool _isNeedPlayWishSound;
    /// <summary>
    /// Set by the first panel whose Start runs, so later panels do not start more timer chains.
    /// </summary>
    private static bool _isSoundTimersStarted;

    /// <summary>
    /// x and y are the lower and upper bounds of the random delay between wish sounds.
    /// </summary>
    [SerializeField] private Vector2 _wishSoundInterval;
    [SerializeField] private Vector2 _deadSandessSoundInterval;

    /// <summary>
    /// Handlers are subscribed before the first Idle change, and OnDestroy removes the same two.
    /// </summary>
    public void Start()
    {
        Initialize<PanelState>();
        _body.Init(_panelInfo.Type);
        _body.EventTouchAreaTrigger += OnTouchTrigger;
        _body.EventTouchAreaTriggerExit += OnTouchTriggerExit;
        
        ChangePanelState(PanelState.Idle);

        if (!_isSoundTimersStarted)
        {
            StartWishSoundTimer();
            StartDeadSaddnessSoundTimer();
            _isSoundTimersStarted = true;
        }
    }

    /// <summary>
    /// Creates the Heart only on the first call. Later calls re-initialise the existing one,
    /// telling it whether this panel is currently a Heart panel.
    /// </summary>
    public void InitHeart(HeartMonobehaviour.AnimationType state)
    {
        if (heart == null)
        {
            heart = new Heart(heartMonobehaviour, this);
        }
        heart.Init(_panelInfo.Type == PanelType.Heart, state);
    }

    /// <summary>
    /// Первращает панель в сердечную
    /// </summary>
    /// <returns>true, если получилось превратить, false - если уже сердечная</returns>
    public bool TransformToHeartPanel()
    {
        // The type must be set before _body.Init and InitHeart run, because both read it. Any
        // non-Usual type returns false without changes.
        if (_panelInfo.Type == PanelType.Usual)
        {
            _panelInfo.Type = PanelType.Heart;
            _body.Init(_panelInfo.Type);
            InitHeart(HeartMonobehaviour.AnimationType.Put);
            return true;
        }

        return false;
    }

    private void OnDestroy()
    {
        _body.EventTouchAreaTrigger -= OnTouchTrigger;
        _body.EventTouchAreaTriggerExit -= OnTouchTriggerExit;
    }

    #region Instantiation
    /// <summary>
    /// Assigning PanelInfo goes through the setter, which moves, rotates and retypes the new panel.
    /// Setting transform.parent afterwards keeps that world position.
    /// </summary>
    public static PanelCharacterHandler InstantiateByInfo(PanelInfo info, GameObject parentObject = null)
    {
        var panelHandler = CzUnityUtils.InstantiateObjectByPrefabPath<PanelCharacterHandler>(PanelPrefabPath, false);
        panelHandler.PanelInfo = info;
                
        if (parentObject != null)
        {
            panelHandler.transform.parent = parentObject.transform;
        }

        return panelHandler;
    }
    #endregion
    #region Panel Mode
    /// <summary>
    /// Restores the body to unmirrored facing (scale x = 1) and Idle, and hides the given object
    /// matching the panel's current GivenSumbjectType.
    /// </summary>
    public void ResetToDefaultSettings()
    {
        transform.localScale = Vector3.one;
        ChangeByOrientation(EmotionsOrientation.Left);
        ChangePanelState(PanelState.Idle);
        Body.RecordStar.Deactivate();
        Body.DeactivateGivenObject(PanelInfo.GivenSumbjectType); 
    }

  

    /// <summary>
    /// If the sound is already playing it is not restarted, but the timer is still re-armed, so the
    /// flag stays false until the next interval ends.
    /// </summary>
    private void PlayWishSound()
    {
        if (!ServicesLocator.AudioService.IsPlaying("wish"))
        {
            ServicesLocator.AudioService.Play("wish", null);
        }

        StartWishSoundTimer();    
    }

    private void StartWishSoundTimer()
    {
        // Picks a delay between the two bounds; with (5, 10) any value from 5 to 10 may be chosen.
        float interval = UnityEngine.Random.Range(_wishSoundInterval.x, _wishSoundInterval.y);
        _isNeedPlayWishSound = false;

        DelaysManager.Instance.ScheduleAction(() =>
            {
                _isNeedPlayWishSound = true;
            }, interval, true, false
        );
    }

    private void PlayDeadSadnessSound()
    {
        if (!ServicesLocator.AudioService.IsPlaying("dead_sadness"))
        {
            ServicesLocator.AudioService.Play("dead_sadness", null);
        }

        StartDeadSaddnessSoundTimer();   
    }

    private void StartDeadSaddnessSoundTimer()
    {
        float interval = UnityEngine.Random.Range(_deadSandessSoundInterval.x, _deadSandessSoundInterval.y);
        _isNeedPlayDeadSadnessSound = false;

        DelaysManager.Instance.ScheduleAction(() =>
            {
                _isNeedPlayDeadSadnessSound = true;
            }, interval, true, false
        );
    }
    #endregion

    #region Panel States
    private void Idle_Enter()
    {
        _body.ActiveCharacterBody.PlayAnimationByPanelState(State,
            true, 1f, 0, null);
    }

    private void Idle_Update()
    {
    }

    private void Idle_Exit()
    {
    }

    private static bool _isNeedPlayDeadSadnessSound = false;
    /// <summary>
    /// With several panels entering Sadness together, only the first one plays the sound, because
    /// PlayDeadSadnessSound re-arms the timer, which clears the shared flag before the others check
    /// it. Heart panels never play it.
    /// </summary>
    private void Sadness_Enter()
    {
        _body.ActiveCharacterBody.PlayAnimationByPanelState(State, false, 1f, 0, OnAnimationComplited);
        if (this.PanelType == PanelType.Usual && _isNeedPlayDeadSadnessSound)
        {
            PlayDeadSadnessSound();
        }
    }

    private void Sadness_Update()
    {
    }

    private void Sadness_Exit()
    {
    }

    /// <summary>
    /// A one-shot animation; OnAnimationComplited then moves the panel on to Touched.
    /// </summary>
    private void TouchedStart_Enter()
    {
        _body.ActiveCharacterBody.PlayAnimationByPanelState(State, false,
            1f, 0, OnAnimationComplited);
    }

    private void TouchedStart_Update()
    {
    }

    private void TouchedStart_Exit()
    {
    }

    /// <summary>
    /// Touched also reports completion, but OnAnimationComplited has no transition for it, so the
    /// panel stays in Touched until something else changes the state.
    /// </summary>
    private void Touched_Enter()
    {
        _body.ActiveCharacterBody.PlayAnimationByPanelState(State, false, 1f, 0, OnAnimationComplited);
    }

    private void Touched_Update()
    {
    }

    private void Touched_Exit()
    {
    }

    private void TouchedEnd_Enter()
    {
        _body.ActiveCharacterBody.PlayAnimationByPanelState(State, false, 1f, 0, OnAnimationComplited);
    }

    private void TouchedEnd_Update()
    {
    }

    private void TouchedEnd_Exit()
    {
    }

    /// <summary>
    /// Idle and Wish pass no completion callback, so they never leave on their own.
    /// </summary>
    private void Wish_Enter()
    {
        _body.ActiveCharacterBody.PlayAnimationByPanelState(State,
            true, 1f, 0, null);

       if (_isNeedPlayWishSound == true)
        {
            PlayWishSound();
        }
    }

    private void Wish_Update()
    {
    }

    private void Wish_Exit()
    {
    }
    #endregion

    #region Animation Events
    /// <summary>
    /// The event fires before the transition, so listeners still see the state whose animation just
    /// ended. Example: after TouchedStart the listener reads TouchedStart, and then the state
    /// becomes Touched.
    /// </summary>
    public void OnAnimationComplited(AnimationState animationState, int trackIndex, int loopCount)
    {
        EventStateAnimationComplited.SafeInvoke(this);

        switch (State)
        {
            case PanelState.Sadness:
                ChangePanelState(PanelState.Idle);
                break;

            case PanelState.TouchedEnd:
                ChangePanelState(PanelState.Idle);
                break;

            case PanelState.TouchedStart:
                ChangePanelState(PanelState.Touched);
                break;
        }
    }
    #endregion

    public PanelType PanelType { get { return PanelInfo.Type; } }

    public void SetPositionByLeftArm(Vector2 position)
    {
        transform.position = CalcPositionForLeftArmByCenterPosition(position);
    }

    /// <summary>
    /// Shifts the whole panel by the gap between the target and the left arm's connect point, so
    /// that the point lands on the target. Example: panel at (5,0), connect point at (4,1), target
    /// (0,0) gives an offset of (-4,-1) and a new position of (1,-1). The z value is dropped by the
    /// Vector2 conversion.
    /// </summary>
    private Vector2 CalcPositionForLeftArmByCenterPosition(Vector2 position)
    {
        Vector2 armAddition = position - _leftArm.ConnectPointPosition;

        return new Vector3(transform.position.x + armAddition.x, transform.position.y + armAddition.y);
    }


    #region Properties
    public PanelInfo PanelInfo
    {
        get
        {
            // Each read refreshes the stored angle from the active body's world z rotation, so the
            // returned record always carries the current tilt. ActivateFullMode reads it too.
            _panelInfo.PanelAngle = _body.ActiveCharacterBody.transform.eulerAngles.z;

            return _panelInfo;
        }

        set
        {
            // The setter keeps the given instance rather than a copy and applies it at once, so
            // later edits to that object change this panel's record as well.
            _panelInfo = value;
            ChangeSettingsByPanelInfo(_panelInfo);
        }
    }

    public void ChangeSettingsByPanelInfo(PanelInfo panelInfo)
    {
        transform.position = panelInfo.GlobalPosition;
        transform.localEulerAngles = new Vector3(0, 0, panelInfo.PanelAngle);

        ChangeBodyType(panelInfo.Type);
    }

    public List<EffectType> EffectsList { get { return _body.ActiveCharacterBody.EffectsList; } }
    #endregion

    #region Functions
    public void DeActivateUntauchedMode()
    {
        _body.AligningPoint.ResetPositionToDefault();
        _body.ActiveCharacterBody.ResetTouchColliderPositionToDefault();
    }

    public void ChangePanelState(PanelState state)
    {
        ChangeState(state);
    }

    /// <summary>
    /// The values are used directly as the x scale, so Right (-1) mirrors the body horizontally.
    /// </summary>
    public enum EmotionsOrientation
    {
        Left = 1,
        Right = -1
    }

    public void ChangeByOrientation(EmotionsOrientation orientation)
    {
        _body.ActiveCharacterBody.transform.localScale = new Vector3((float)orientation, 1f, 1f);
    }

    /// <summary>
    /// Turns off the touch colliders and all joints on the panel and its children, and makes the
    /// body and both forearms kinematic, so the panel no longer reacts physically.
    /// </summary>
    public void ActivateSimpleMode()
    {
        _touchCollider.enabled = false;
        _body.AligningPoint.GetComponent<Collider2D>().enabled = false;

        List<Joint2D> jointList = gameObject.GetComponents<Joint2D>().ToList();
        jointList.AddRange(gameObject.GetComponentsInChildren<Joint2D>().ToList());
        jointList.ForEach(panelJoint => { panelJoint.enabled = false; });

        Rigidbody2D rightArmRigidbody = _rightArm.ForearmObject.GetComponent<Rigidbody2D>();

        const bool isKinematic = true;
        _body.rigidbody2D.isKinematic = isKinematic;
        _leftArm.ForearmObject.GetComponent<Rigidbody2D>().isKinematic = isKinematic;
        rightArmRigidbody.isKinematic = isKinematic;

        _activeMode = ActiveMode.Simple;
    }

    public void ActivateFullMode()
    {
        // Only Usual panels get their touch collider back; other types reach Wish through the
        // influence trigger instead.
        _touchCollider.enabled = PanelInfo.Type == PanelType.Usual;
        _body.AligningPoint.GetComponent<Collider2D>().enabled = true;

        List<Joint2D> jointList = gameObject.GetComponents<Joint2D>().ToList();
        jointList.AddRange(gameObject.GetComponentsInChildren<Joint2D>().ToList());
        jointList.ForEach(panelJoint => { panelJoint.enabled = true; });

        Rigidbody2D leftArmRigidbody = _leftArm.ForearmObject.GetComponent<Rigidbody2D>();

        const bool isKinematic = false;
        _body.rigidbody2D.isKinematic = isKinematic;
        _rightArm.ForearmObject.GetComponent<Rigidbody2D>().isKinematic = isKinematic;
        leftArmRigidbody.isKinematic = isKinematic;

        _activeMode = ActiveMode.Full;
    }

    /// <summary>
    /// Writes the type into _panelInfo directly, not through the PanelInfo setter, so position and
    /// angle are left as they are.
    /// </summary>
    public void ChangeBodyType(PanelType type)
    {
        _panelInfo.Type = type;
        _body.ChangeType(type);
    }

    private void OnTouchTrigger(PanelCharacterBase bodyType, Collider2D collider)
    {
        // Duplicate enters of the same collider are ignored, so each influence area is counted
        // once and one exit can remove it.
        if (collider.tag != InfluenceAreaTag || IsColliderInfluensing(collider)) return;

        _influenceObjectsCollidersList.Add(collider);

        if (PanelInfo.Type != PanelType.Usual)
        {
            // Avoids re-entering Wish, which would restart its animation and check the sound flag
            // again.
            if (State != PanelState.Wish)
            {
                ChangePanelState(PanelState.Wish);
            }
        }
        if (_activeMode == ActiveMode.Simple)
        {
              ActivateFullMode();
        }
    }

    private List<Collider2D> _influenceObjectsCollidersList = new List<Collider2D>();

    /// <summary>
    /// Colliders with other tags are ignored, matching the filter on entry.
    /// </summary>
    private void OnTouchTriggerExit(PanelCharacterBase bodyType, Collider2D collider)
    {
        
        if (collider.tag != InfluenceAreaTag) return;
        _influenceObjectsCollidersList.Remove(collider);

        // The panel returns to Simple mode only when no influence collider remains after removal
        // and it is not in Touched.
        if (_influenceObjectsCollidersList.Count == 0 && State != PanelState.Touched)
        {
            if (_activeMode == ActiveMode.Full)
            {
                ActivateSimpleMode();
            }
        }
    }

    /// <summary>
    /// Zero or negative counts emit nothing.
    /// </summary>
    public void ThrowHearts(int count)
    {
        if (count > 0)
        {
            _particlesHeart.Emit(count);
        }
    }

   

    /// <summary>
    /// Matches by reference, so only the same collider instance counts as already present.
    /// </summary>
    private bool IsColliderInfluensing(Collider2D collider)
    {
        return _influenceObjectsCollidersList.Find((infCollider) => infCollider == collider) != null;
    }
    #endregion

    public bool IsVisible
    {
        get
        {
            // Renderer.isVisible is true while any camera renders the active body's skeleton.
            return _body.ActiveCharacterBody.SkeletonAnimation.GetComponent<Renderer>().isVisible;
        }
    }

    public PanelCharacterArm LeftArm { get { return _leftArm; } }
    public PanelCharacterArm RightArm
    {
        get { return _rightArm; }
    }
    public PanelCharacterBody Body
    {
        get
        {
            return _body;
        }
    }

    public bool CurrentEmotionOrientation
    {
        get;
        private set;
    }

    /// <summary>
    /// Write-only; sets the same length on both arms.
    /// </summary>
    public float ArmsLenght
    {
        set
        {
            RightArm.Length = LeftArm.Length = value;
        }
    }

    /// <summary>
    /// Casts the base class's state value back to PanelState; it is valid only after
    /// Initialize&lt;PanelState&gt;() has run in Start.
    /// </summary>
    public PanelState State { get { return (PanelState)GetState(); } }
}
