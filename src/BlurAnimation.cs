/*
 * Animates a BlurCamera's strength between none and full over a fixed duration, then passes the
 * direction that was played to a callback. Init must supply the camera before Play is called. A
 * Play call made while an animation is running is ignored.
 */
using UnityEngine;
using System;

[Serializable]
public class BlurAnimation : MonoBehaviour
{
    [SerializeField]
    private float _timeEffect = 0.25f;

    bool _isActivationAnimation;
    bool _isStarted;
    float _currentAnimationTime;
    BlurCamera _blurCamera;
    DateTime _lastTickTime;
    Action<bool> _animationComplitedCallback;

    public void Init(BlurCamera blurCamera, float time)
    {
        _timeEffect = time;
        _blurCamera = blurCamera;
    }

    public void Play(bool isActivationAnimation, Action<bool> callback)
    {
		if (_isStarted)
			return;
        _animationComplitedCallback = callback;
        _isActivationAnimation = isActivationAnimation;
        _isStarted = true;
        _currentAnimationTime = 0;
        _blurCamera.IsDisableBlur = false;
        _blurCamera.enabled = true;
        _lastTickTime = DateTime.Now;
    }

    void Update()
    {
        if (!_isStarted)
            return;

        // Elapsed time comes from the wall clock, so Time.timeScale does not affect the animation.
        _currentAnimationTime += (float)(DateTime.Now - _lastTickTime).TotalSeconds;

        if (_currentAnimationTime >= _timeEffect)
        {
            _currentAnimationTime = _timeEffect;
            _isStarted = false;
            // After a fade-out, the camera switches itself off once its next frame has rendered.
            _blurCamera.IsDisableBlur = !_isActivationAnimation;
            _animationComplitedCallback.SafeInvoke(_isActivationAnimation);
        }
        // This also runs on the finishing frame, so the final strength is exactly 1 or 0; with a
        // 0.25 s duration, 0.1 s into a fade-in gives 0.4.
        if (_isActivationAnimation)
        {
            _blurCamera.SetBlur(_currentAnimationTime / _timeEffect);
        }
        else
        {
            _blurCamera.SetBlur(1 - _currentAnimationTime / _timeEffect);      
        }
        _lastTickTime = DateTime.Now;

    }
    public bool IsBlureActive
    {
        get
        {
            return _blurCamera.enabled;
        }
    }
}
