/*
 * Drives a decorative mob whose eyes either follow a Player-tagged object or stay at one random
 * offset, and whose lids blink on a repeating timer. OnBorn sets depth and eye transparency,
 * records each eye's rest position, then starts the blink chain and the target choice. Update
 * shifts the eyes toward the target every frame. When the object is enabled or disabled again,
 * scale, rotation and eye positions are restored, and the disabled flag stops the blink chain.
 */
using System;
using UnityEngine;

public class BackgroundMob : MonoBehaviour {

    private const string EyesLidsBlinkAniamtionName = "blink";

    [SerializeField]
    private float _eyeRadius = 1.0f;
    [SerializeField]
    private float _viewCoef = 1.0f;
    [SerializeField]
    private float _chanceSnooping = 0.7f;
    [SerializeField]
    private Transform[] _eyes;
    [SerializeField]
    private Transform _target;
    [SerializeField]
    private SkeletonAnimation _eyesLidsAnimation;
    [SerializeField]
    private Vector2 _eyesLidsDelayInteral;
    [SerializeField]
    private Vector2 _eyesLidsSpeedInterval;

    private Vector3[] _eyesCenter;
    /// <summary>
    /// Vector3.zero marks a scale that has not been captured yet; the first OnEnable stores it and
    /// later enables restore it.
    /// </summary>
    private Vector3 _baseScale = Vector3.zero;
    private float _eyesAnimationDelay;
    private bool _isDisabled = false;
    /// <summary>
    /// Static, so births across all instances cycle through 21 depth slots.
    /// </summary>
    private static int _zOffset = 0;

    protected virtual void OnEnable()
    {
        if (_baseScale != Vector3.zero)
        {
            transform.localScale = _baseScale;
            transform.rotation = Quaternion.identity;
        }
        else
        {
            _baseScale = transform.localScale;
        }

        _isDisabled = false;
    }
    
    protected virtual void OnDisable()
    {
        if(_eyes != null && _eyes.Length > 0 && _eyesCenter != null)
        {
            for (int i = 0; i < _eyes.Length; i++)
            {
                _eyes[i].localPosition = _eyesCenter[i];
            }
        }
        
        _isDisabled = true;
    }
    
    public void OnBorn()
    {
        // The counter runs from 0 to 20, giving a z shift from -2 to +2 in steps of 0.2; for
        // example, a counter of 15 adds 1.0. The shift is added to the current position, not to a
        // stored base.
        _zOffset = (_zOffset + 1) % 21;
        transform.position += Vector3.forward * 0.2f * (_zOffset - 10);
        // Farther mobs get fainter eyes: z of 0 gives alpha 1 and z of 15 gives 0.5.
        float alpha = 1.0f - transform.position.z / 30.0f;
        if (_eyes != null && _eyes.Length > 0)
        {
            _eyesCenter = new Vector3[_eyes.Length];
            for (int i = 0; i < _eyes.Length; ++i)
            {
                _eyesCenter[i] = _eyes[i].localPosition;
                _eyes[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
            }
        }
        else
        {
            _eyesCenter = null;
        }
        
        if (_eyesLidsAnimation != null)
        {
            _eyesAnimationDelay = UnityEngine.Random.Range (_eyesLidsDelayInteral.x, _eyesLidsDelayInteral.y);
            _eyesLidsAnimation.state.TimeScale = UnityEngine.Random.Range (_eyesLidsSpeedInterval.x, _eyesLidsSpeedInterval.y);
            PlayEyesLidsAniamtion ();
        }
        
        ChooseTarget();
    }
                
    private void PlayEyesLidsAniamtion()
    {
        if (_isDisabled)
        {
            return;
        }
        
        var eyesLidsBlink = _eyesLidsAnimation.state.Data.SkeletonData.FindAnimation (EyesLidsBlinkAniamtionName);
        Assert.Test(eyesLidsBlink != null, string.Format("Can't find animation with name \"{0}\" ", EyesLidsBlinkAniamtionName));
        
        _eyesLidsAnimation.Reset ();
        // Hooking Complete before the single non-looping blink starts means OnAnimationComplited
        // runs once per blink, unhooks itself and schedules the next blink after the delay picked
        // in OnBorn; the disabled check ends the chain.
        _eyesLidsAnimation.state.Complete += OnAnimationComplited;
        _eyesLidsAnimation.state.SetAnimation (0, eyesLidsBlink, false);
    }

    public void OnAnimationComplited(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _eyesLidsAnimation.state.Complete -= OnAnimationComplited;
        
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(PlayEyesLidsAniamtion, _eyesAnimationDelay, false, false);
    }

    void Update()
    {
        if (_eyesCenter == null || _target == null)
        {
            return;
        }

        var direction = (Vector2)(_target.position - transform.position);
        var distance = direction.magnitude;
        // If the target sits at the same x and y, distance is zero and so is the direction.
        direction.Normalize();
        // The offset grows with distance up to the full radius: with radius 1 and view coefficient
        // 2, a target 1 unit away moves the eyes 0.5 toward it, and one 2 or more away moves them
        // 1.
        var shiftPoint = direction * _eyeRadius * Mathf.Min(distance / _viewCoef, 1);
        for (int i = 0; i < _eyes.Length; ++i)
        {
            _eyes[i].localPosition = _eyesCenter[i] + (Vector3)shiftPoint;
        }
    }

    public void ChooseTarget()
    {
        _target = null;
        // With the default 0.7, about 30% of calls track a random Player-tagged object; the rest
        // fix the eyes at one offset inside a square of 0.7 radius, and the null target makes
        // Update leave them there.
        if (UnityEngine.Random.value > _chanceSnooping)
        {
            var objs = GameObject.FindGameObjectsWithTag("Player");
            if (objs.Length > 0)
            {
                _target = objs[UnityEngine.Random.Range(0, objs.Length)].transform;
            }
        }
        else
        {
            var rndPoint = new Vector3(UnityEngine.Random.Range(-_eyeRadius * 0.7f, _eyeRadius * 0.7f),
                UnityEngine.Random.Range(-_eyeRadius * 0.7f, _eyeRadius * 0.7f));
            for (int i = 0; i < _eyes.Length; ++i)
            {
                _eyes[i].localPosition = _eyesCenter[i] + rndPoint;
            }
        }
    }	
}
