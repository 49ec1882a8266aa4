/*
 * Moves a piece along its local y at three units per second times speed. It reports clearable once
 * two seconds have passed since Start.
 */
using UnityEngine;

public class BackgroundPiece : MonoBehaviour
{
    [HideInInspector]
    public float speed = 1f;

    // min time before can be cleared
    private float _minLifeTime;

    void Start()
    {
        _minLifeTime = Time.time + 2f;
    }

    void Update()
    {
        transform.Translate(0, Time.deltaTime * 3f * speed, 0);
    }

    void DeleteSelf()
    {
        Destroy(gameObject);
    }

    public bool CanBeCleared()
    {
        return _minLifeTime < Time.time;
    }
}
