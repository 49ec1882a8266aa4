using EvdeNex;
using UnityEngine;

public abstract class UIBlurAnimation : UIAnimationBase
{
    [SerializeField] private Shader _blurShader;
    [SerializeField] private float _blurSize = 5.0f;
    [SerializeField] private int _iteration = 3;
    [SerializeField] private float _time = 0.25f;
    protected BlurCamera _blurCameraComponent;
    protected BlurAnimation _blurAnimationComponent;

    public override void Reset(BaseUIElement uiElement)
    {
        // Existing components on the main camera are reused, and only missing ones are added.
        // Compared with ==, not ??, so the engine's null rule counts a missing component as missing.
        _blurCameraComponent = Camera.main.GetComponent<BlurCamera>();
        if (_blurCameraComponent == null)
            _blurCameraComponent = Camera.main.gameObject.AddComponent<BlurCamera>();
        _blurCameraComponent.Init(_blurShader, _blurSize, _iteration);
        // The blur camera starts disabled; the animation component it is passed to drives it from
        // here on.
        _blurCameraComponent.enabled = false;
        _blurAnimationComponent = Camera.main.GetComponent<BlurAnimation>();
        if (_blurAnimationComponent == null)
            _blurAnimationComponent = Camera.main.gameObject.AddComponent<BlurAnimation>();
        _blurAnimationComponent.Init(_blurCameraComponent, _time);
    }
}
