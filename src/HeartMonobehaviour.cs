/*
 * Drives a Spine skeleton whose heart animations are named after the enum values. Init activates
 * the object and plays a clip. The looping idle and growing clips run until they are replaced. The
 * other clips subscribe to the completion event and then either move on to IdleUp or hide the
 * object. The isWaitComplete flag tracks that subscription, so Init, Hide and the completion
 * handler can remove it before another clip starts.
 */
using UnityEngine;

public class HeartMonobehaviour : MonoBehaviour
{
    public enum AnimationType
    { 
        None        = 0,
        IdleUp      = 1,
        IdleDown    = 2,
        GrowUp      = 3,
        TakeUp      = 4,
        TakeDown    = 5,
        Put         = 6,
        Growing     = 7
    };

    private SkeletonAnimation animation;
    private bool isWaitComplete;
    private AnimationType currentTypeAnim;
    public AnimationType CurrentTypeAnim { get { return currentTypeAnim; } }

    private void Awake()
    {
        currentTypeAnim = AnimationType.None;
        isWaitComplete = false;
        animation = GetComponent<SkeletonAnimation>();
        gameObject.SetActive(false);
    }

    public void Init(AnimationType typeAnim)
    {
        // Drops a pending completion subscription from an earlier one-shot clip, so its handler
        // cannot fire for the new clip and handlers do not pile up.
        if (isWaitComplete == true)
        { animation.state.Complete -= OnCompleteAnimation; }
        isWaitComplete = false;
        if (gameObject.activeSelf == false)
        { gameObject.SetActive(true); }

        Play(typeAnim);
    }

    public void Hide()
    {
        if (isWaitComplete == true)
        { animation.state.Complete -= OnCompleteAnimation; }
        isWaitComplete = false;

        currentTypeAnim = AnimationType.None;
        gameObject.SetActive(false);
    }

    private void Play(AnimationType typeAnim)
    {
        currentTypeAnim = typeAnim;
        bool isLoop = ((typeAnim == AnimationType.IdleDown) || (typeAnim == AnimationType.IdleUp) || (typeAnim == AnimationType.Growing));

        // The enum name is used as the animation name, so TakeUp, for example, must exist in the
        // skeleton data under exactly that name.
        animation.state.SetAnimation(0, typeAnim.ToString(), isLoop);

        if (isLoop == false)
        {
            isWaitComplete = true;
            animation.state.Complete += OnCompleteAnimation;
        }
    }

    private void OnCompleteAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        animation.state.Complete -= OnCompleteAnimation;
        isWaitComplete = false;

        // After a one-shot clip, GrowUp and Put settle into looping IdleUp, while TakeUp, TakeDown
        // and any other value hide the heart.
        switch (currentTypeAnim)
        { 
            case AnimationType.GrowUp:  { Play(AnimationType.IdleUp); }break;
            case AnimationType.Put:     { Play(AnimationType.IdleUp); }break;
            default:                    { Hide(); } break;
        }
    }
}
