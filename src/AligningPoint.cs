/*
 * Exposes three Rigidbody2D references set in the Inspector as read-only properties. It remembers
 * the transform's world position at Start so ResetPositionToDefault can move it back, and it finds
 * its Collider2D on first use.
 */
using System;
using UnityEngine;

[Serializable]
public class AligningPoint : MonoBehaviour
{
    [SerializeField]
    private Rigidbody2D _leftAligningObject;
    [SerializeField]
    private Rigidbody2D _rightAligningObject;
    [SerializeField]
    private Rigidbody2D _centerAligningObject;

    private Vector3 _defaultPosition;
    private Collider2D _collider2d;

    public void Start()
    {
        // Captured once at Start, so calling ResetPositionToDefault before Start has run moves the
        // object to the zero vector.
        _defaultPosition = transform.position;
    }

    public void ResetPositionToDefault()
    {
        transform.position = _defaultPosition;
    }

    public Rigidbody2D LeftAligningObject
    {
        get{return _leftAligningObject;}
    }

    public Rigidbody2D RightAligningObject
    {
        get{return _rightAligningObject;}
    }

    public Rigidbody2D CenterAligningObject
    {
        get{return _centerAligningObject;}
    }

    public Collider2D collider2D
    {
        get
        {
            return this._collider2d ?? (this._collider2d = this.GetComponent<Collider2D>());
        }
    }
}
