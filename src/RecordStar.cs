/*
 * Switches a star sprite between shown and hidden, with an optional particle effect on hiding.
 * Activate turns that effect off again.
 */
using UnityEngine;
using System;

[Serializable]
public class RecordStar : MonoBehaviour {
    [SerializeField] SpriteRenderer _spriteObject;
    [SerializeField] ParticleSystem _hideStarAnimation;

    public void Activate()
    {
        _hideStarAnimation.gameObject.SetActive(false);
        _spriteObject.gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        _spriteObject.gameObject.SetActive(false);
    }

    public void HideWithEffects()
    {
        _spriteObject.gameObject.SetActive(false);
        _hideStarAnimation.gameObject.SetActive(true);
    }

    public bool IsActivated
    {
        // Uses activeInHierarchy, so the star reads as not activated while any parent is inactive,
        // even if the sprite itself is on.
        get { return _spriteObject.gameObject.activeInHierarchy; }
    }
}
