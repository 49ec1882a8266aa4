/*
 * Screen-space arrow that tracks a world target. Each frame it projects the target onto the
 * screen. If the target is inside an inner viewport rectangle, it eases toward a point offset from
 * it at _tagretAngle; if outside, toward that rectangle's edge. It then turns its arrow to match.
 * Setting Target to null deactivates it, and destroying it raises OnDelete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PanelPointer : MonoBehaviour
{
    public event Action<PanelPointer> OnDelete;

    [SerializeField]
    private RectTransform _pointerArrow;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Text _text;

    [SerializeField]
    private Transform _target;
    [SerializeField]
    private Vector3 _targetPosition;

    [Range(0, 200)]
    [SerializeField]
    private float _distanceToTarget = 50;
    [Range(-180, 180)]
    [SerializeField]
    private float _tagretAngle = -110;
    [SerializeField]
    [Range(0, 25)]
    private float _softeness = 9;
    [Range(0.01f, 1)]
    [SerializeField]
    private float _timeControl = 1;

    protected Rect viewportRect;

    void Start()
    {
        // The margin is one eighth of the screen height on every side. On 1920x1080 it is 135,
        // giving a 1650x810 rectangle that is then centered on the parent.
        var marginBottomUp = new Vector2(Screen.height / 8f, Screen.height / 8f);
        viewportRect = new Rect(marginBottomUp.x, marginBottomUp.y, Screen.width - marginBottomUp.x * 2, Screen.height - marginBottomUp.y * 2);
        viewportRect.center = transform.parent.position;
    }

    void Update()
    {
        if(_target != null)
        {
            _targetPosition = _target.position;
        }

        // With no Target set, the last stored _targetPosition is used.
        Vector3 cursorScreenPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, _targetPosition);

        float angle = _tagretAngle;
        if (viewportRect.Contains(cursorScreenPosition))
        {
            Vector3 offsetDirection = new Vector3(Mathf.Cos(_tagretAngle * Mathf.Deg2Rad),
                                                    Mathf.Sin(_tagretAngle * Mathf.Deg2Rad),
                                                    0);
            // Example: angle -110 and distance 50 add about (-17.1, -47.0) pixels.
            cursorScreenPosition += offsetDirection * _distanceToTarget;
        }
        else
        {
            Vector2 dir = (Vector2)cursorScreenPosition - viewportRect.center;
            dir.Normalize();
            // Example: a target to the right, dir (1, 0), gives 0 + 180 = 180; a target to the
            // left, dir (-1, 0), gives 0.
            angle = Mathf.Atan(dir.y / dir.x) * Mathf.Rad2Deg + (dir.x >= 0 ? 180 : 0);
            cursorScreenPosition = PointOnTheEdge(cursorScreenPosition);
        }

        // Moves by a fraction of the remaining gap: with deltaTime 0.02 and softness 9 that is 18%
        // per frame.
        transform.Translate(Vector3.Lerp(Vector3.zero, cursorScreenPosition - transform.position, Time.deltaTime * _softeness));

        // Rotating by the difference sets the arrow's z angle to 180 + angle, whatever its current
        // rotation.
        _pointerArrow.Rotate(0, 0, 180 + angle - _pointerArrow.eulerAngles.z);
        // Sets the global time scale on every frame this pointer updates.
        Time.timeScale = _timeControl;
    }

    private Vector2 PointOnTheEdge(Vector2 dirFromCenter)
    {
        return CzMathUtils.IntersectionWithRayFromCenter(viewportRect,  dirFromCenter);
    }

    void OnDestroy()
    {
        OnDelete.SafeInvoke(this);
    }

    public Vector3 TargetPosition
    {
        get { return _targetPosition; }
        set { _targetPosition = value; }
    }

    public float TagretAngle
    {
        get { return _tagretAngle; }
        set { _tagretAngle = value; }
    }

    public Transform Target
    {
        get { return _target; }
        set
        {
            _target = value;
            gameObject.SetActive(_target != null);
        }
    }

    public string Text
    {
        get { return _text.text; }
        set { _text.text = value; }
    }

    public Image Image { get { return _image; } }
}
