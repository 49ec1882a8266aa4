/*
 * A background mob that picks a random skin each time it is enabled.
 */
using System;
using UnityEngine;

public class ColorBubbleBackgroundMob : BackgroundMob {
    
    [SerializeField]
    private SkeletonAnimation _animation;

    protected override void OnEnable ()
    {
        base.OnEnable();
        
        if (_animation.Skeleton != null)
        {
            // The integer Range excludes 6, so skin names run from 1 to 5.
            _animation.Skeleton.SetSkin(UnityEngine.Random.Range(1, 6).ToString());
        }
        
    }
	
}
