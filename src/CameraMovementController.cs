/*
 * Eases an align point toward a target position and angle, and eases the camera's local z rotation
 * toward an accumulated target, using SmoothDamp every frame. After that, the background follows
 * the camera. Move sets a position target and an optional callback, which fires once the point is
 * within one unit and nearly stopped. Rotate adds to the rotation target, and AlignRotationTo sets
 * the align point's angle. Init must run before Move, and before Reset relies on the stored
 * default rotation. Update calls the background's Tick at the end of every frame.
 */
using System;
using UnityEngine;
using Assets.Game.Scripts.Services;

[Serializable]
public class CameraMovementController : MonoBehaviour
{
    public Action<float, float> EventCameraRotated;

    [SerializeField]
    private BackgroundController _backgroundController;

    [SerializeField, Range(0.1f, 20)]
    private float _defaultMaxSpeed = 12;

    [SerializeField]
    private Transform _alignPoint;

    [SerializeField, Range(0.01f, 1.2f)]
    private float _movementDamping = 0.6f;

    [SerializeField, Range(0.01f, 1.2f)]
    private float _rotationDamping = 0.4f;

    [SerializeField]
    private bool _rotationAligning = true;

    [SerializeField]
    private SpriteRenderer _venietBorderRenderer;

    [SerializeField]
    private float _cameraPointOffset = 5;

    public Transform _targetIndicator;

    private bool _isRotationActive = false;
    private bool _isMovingActive = false;

    private Vector3 _targetPosition = Vector3.one;
    private Vector3 _currentVelocity = Vector3.one;
    private float _rotationAlign;
    private float _rotationAlignSpd;
    private float _rotationTarget;
    private float _rotationSpd;
    private Quaternion _defaultRotation;
    private float _maxSpeed;
    private Action<Camera> _movedComplitedCallback;

    public Camera Camera { get; private set; }

    public BackgroundController BackgroundController { get { return _backgroundController; } }

    public float CameraPointOffset { get { return _cameraPointOffset; } }

    public Transform AlignPoint { get { return _alignPoint; } }

    public void Awake()
    {
        Camera = Camera.main;

        // Widens the border renderer by the screen aspect divided by 1.3, so at 16:9 (about 1.78)
        // its x scale grows about 1.37 times.
        _venietBorderRenderer.gameObject.transform.localScale = new Vector3
        (
            _venietBorderRenderer.transform.localScale.x  * Camera.aspect / 1.3f,
            _venietBorderRenderer.transform.localScale.y
        );
    }

    public void Init()
    {
        _defaultRotation = _alignPoint.rotation;

        // Keeps the align point's depth, so later moves change only x and y.
        _targetPosition.z = _alignPoint.position.z;
        _maxSpeed = _defaultMaxSpeed;
        _backgroundController.Init();
    }

    /// <summary>
    /// Does nothing until Awake has found a camera. It stops movement and rotation, zeroes the
    /// align point and targets, and moves the camera to its local origin while keeping its z.
    /// </summary>
    public void Reset()
    {
        if (Camera != null)
        {
            _isMovingActive = _isRotationActive = false;
            _rotationAlign = _rotationTarget = _rotationAlignSpd = 0f;

            _alignPoint.rotation = _defaultRotation;

            Vector3 zeroVec = new Vector3(0, 0, 0);
            _alignPoint.position = zeroVec;
            _targetPosition = zeroVec;

            Camera.transform.localRotation = Quaternion.identity;
            Camera.transform.localPosition = new Vector3(0, 0, Camera.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Replaces any pending callback, so a move issued before the previous one finishes drops the
    /// earlier callback. The indicator keeps its own z.
    /// </summary>
    public void Move(Vector2 targetPosition, float maxSpeed, Action<Camera> callback = null)
    {
        _movedComplitedCallback = callback;
        _targetPosition = targetPosition;
        _targetPosition.z = _alignPoint.position.z;

        _targetIndicator.position = new Vector3(targetPosition.x, targetPosition.y, _targetIndicator.position.z);

        _maxSpeed = maxSpeed;
        _isMovingActive = true;
    }

    public void Move(Vector2 targetPosition, Action<Camera> callback = null)
    {
        Move(targetPosition, _defaultMaxSpeed, callback);
    }

    public void Update()
    {
        if (_rotationAligning)
        {
            Vector3 align = _alignPoint.eulerAngles;
            // SmoothDampAngle takes the shorter way round, so easing from 350 to 10 degrees passes
            // through 0 instead of turning back.
            align.z = Mathf.SmoothDampAngle(align.z, _rotationAlign, ref _rotationAlignSpd, _rotationDamping);
            _alignPoint.eulerAngles = align;
        }

        if (_isRotationActive)
        {
            Vector3 angles = Camera.transform.localEulerAngles;
            angles.z = Mathf.SmoothDampAngle(angles.z, _rotationTarget, ref _rotationSpd, _rotationDamping);
            Camera.transform.localEulerAngles = angles;
        }

        if (_isMovingActive)
        {
            // _maxSpeed caps the speed, and SmoothDamp carries _currentVelocity from one frame to
            // the next.
            _alignPoint.position = Vector3.SmoothDamp(_alignPoint.position, _targetPosition, ref _currentVelocity, _movementDamping, _maxSpeed);

            // Completion needs both velocity components at or below 0.1 and a squared distance
            // under 1. The callback then fires once with the camera and movement stops.
            if (Math.Abs(_currentVelocity.x) <= 0.1 && Math.Abs(_currentVelocity.y) <= 0.1 && (_targetPosition - _alignPoint.position).sqrMagnitude < 1)
            {
                _movedComplitedCallback.SafeInvoke(Camera);
                _isMovingActive = false;
            }
        }

        _backgroundController.Tick();
    }

    /// <summary>
    /// Angles accumulate, so two Rotate(90) calls aim at 180; only Reset sets the target back to
    /// zero.
    /// </summary>
    public void Rotate(float angle)
    {
        _rotationTarget += angle;
        _isRotationActive = true;
    }

    /// <summary>
    /// Takes effect only while _rotationAligning is set; the align point eases toward this absolute
    /// angle.
    /// </summary>
    public void AlignRotationTo(float angle)
    {
        _rotationAlign = angle;
    }
}
