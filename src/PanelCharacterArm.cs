/*
 * Stretches a forearm sprite to a requested length and keeps the hand at the forearm's connection
 * point. It exposes the shoulder, the forearm and the hand position, plus a Rigidbody2D cached on
 * first use.
 */
using System;
using UnityEngine;

[Serializable]
public class PanelCharacterArm : MonoBehaviour
{
    [SerializeField]
    private GameObject _handObject;
    [SerializeField]
    private GameObject _shoulderObject;
    [SerializeField]
    private GameObject _forearmRenderer;
    [SerializeField]
    private GameObject _forearmConnectObject;

    /// <summary>
    /// Static, so the width measured on first access by any arm is reused by all arms; it is read
    /// from the sprite's world bounds at that moment.
    /// </summary>
    private static float? _armSpriteLenght;
    private Rigidbody2D _rigidBodyComponent;

    public float Length
    {
        get{return _forearmRenderer.GetComponent<SpriteRenderer>().bounds.size.x;}
        set
        {
            // The scale is the target length over the base width: a base of 2 and a length of 3
            // give an x scale of 1.5. The z scale is set to 0.
            var scale = value / ArmSpriteLenght;
            _forearmRenderer.transform.localScale =
                new Vector3(scale, _forearmRenderer.transform.localScale.y ,0);
            _handObject.transform.position = _forearmConnectObject.transform.position;
        }
    }

    public GameObject ShoulderObject
    {
        get{return _shoulderObject;}
    }

    public GameObject ForearmObject
    {
        get { return _forearmRenderer.gameObject; }
    }

    public Vector2 ConnectPointPosition
    {
        get { return _handObject.transform.position; }
        set { _handObject.transform.position = value;}
    }

    private float ArmSpriteLenght
    {
        get
        {
            return _armSpriteLenght ?? (_armSpriteLenght =
                        _forearmRenderer.GetComponent<SpriteRenderer>().bounds.size.x).Value;
        }
    }

    public Rigidbody2D rigidbody2D
    {
        get
        {
            return _rigidBodyComponent ?? (_rigidBodyComponent = GetComponent<Rigidbody2D>());
        }
    }
}
