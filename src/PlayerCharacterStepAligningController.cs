/*
 * Guides a moving ball onto an aligning point it touches. Register hooks the ball's trigger event
 * and clears its AlignPoint. The first acceptable trigger assigns the point, disables the ball's
 * distance joint and sets the starting frequency. Tick then eases AligningFrequency toward the
 * finish value until Reset unhooks the handler.
 */
using System;
using Assets.Plugins.ValdariaUtils;
using UnityEngine;

[Serializable]
public class PlayerCharacterStepAligningController : ITickable
{
    private CharacterBall _aligningBall;
    [SerializeField] private float _startAligingFrequency = 2f;
    [SerializeField] private float _finishAligingFrequency = 2f;
    [SerializeField] private float _alignigSpeedCoeficient = 1f;
    private bool _isAligningStarted;

    public void Register(CharacterBall aligningBall)
    {
        _aligningBall = aligningBall;
        _aligningBall.AlignPoint = null;
        _aligningBall.EventTrigger += OnTriggerDetected;
        // Tick does nothing until a trigger has accepted a point.
        _isAligningStarted = false;
    }

    public void Reset()
    {
        _isAligningStarted = false;
        // Reset leaves the ball's AlignPoint as it is; only the next Register clears it.
        _aligningBall.EventTrigger -= OnTriggerDetected;
    }

    public void Tick()
    {
        if (_isAligningStarted)
        {
            // Lerp by deltaTime times the coefficient closes a fixed share of the gap each frame.
            // For example, from 2 toward 5 with dt 0.02 and coefficient 1 the frequency becomes
            // 2.06.
            _aligningBall.AligningFrequency = Mathf.Lerp(_aligningBall.AligningFrequency, _finishAligingFrequency, Time.deltaTime * _alignigSpeedCoeficient);
        }
    }

    private void OnTriggerDetected(CharacterBall ball, Collider2D collider)
    {
        AligningPoint point = collider.gameObject.GetComponent<AligningPoint>();

        // Non-point colliders are ignored, and only the first point per registration is taken.
        if (point == null || ball.AlignPoint != null)
        {
            return;
        }

        Rigidbody2D connectedBody = ball.CenterAligningJoint.connectedBody;
        if (connectedBody != null)
        {
            float distanceToConnectedBody = CzMathUtils.LineLenght((Vector2)ball.transform.position, (Vector2)connectedBody.transform.position);
            float distanceToAligningPoint = CzMathUtils.LineLenght((Vector2)ball.transform.position, (Vector2)point.CenterAligningObject.transform.position);
            // A point farther away than the body the center joint already holds is rejected. For
            // example, a body 1.0 away beats a point 1.5 away.
            if (distanceToConnectedBody < distanceToAligningPoint)
            {
                return;
            }
        }

        ball.AlignPoint = point;
        ball.DistanceJoint.enabled = false;
        ball.AligningFrequency = _startAligingFrequency;
        _isAligningStarted = true;
    }
}
