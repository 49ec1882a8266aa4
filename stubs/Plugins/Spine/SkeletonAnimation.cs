// Stands in for spine-unity's SkeletonAnimation (global namespace) and the Spine runtime types it exposes
// (AnimationState, AnimationStateData, SkeletonData, Animation, Skeleton). Nothing is drawn or animated: every
// animation name is found, a looping animation plays on, and an animation set to play once reports Complete on the
// next frame (its SkeletonAnimation's next Update), so the code's waits end. Reset drops what was playing; skins are
// recorded. Leaves out skeleton data assets, bones, slots, events other than Complete, mixing and rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SkeletonData
    {
        public Animation FindAnimation(string animationName)
        {
            return new Animation(animationName);
        }
    }

    public class AnimationStateData
    {
        private readonly SkeletonData _skeletonData = new SkeletonData();

        public SkeletonData SkeletonData
        {
            get { return _skeletonData; }
        }
    }

    public class Skeleton
    {
        public string SkinName { get; private set; }

        public void SetSkin(string skinName)
        {
            SkinName = skinName;
        }
    }

    public class AnimationState
    {
        private readonly AnimationStateData _data = new AnimationStateData();
        private readonly Dictionary<int, Animation> _tracks = new Dictionary<int, Animation>();
        private readonly Dictionary<int, int> _onceTracks = new Dictionary<int, int>();

        public event Action<AnimationState, int, int> Complete;

        public AnimationStateData Data
        {
            get { return _data; }
        }

        public float TimeScale { get; set; } = 1f;

        public void SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            _tracks[trackIndex] = animation;
            if (loop)
            {
                _onceTracks.Remove(trackIndex);
            }
            else
            {
                _onceTracks[trackIndex] = Time.frameCount;
            }
        }

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            SetAnimation(trackIndex, _data.SkeletonData.FindAnimation(animationName), loop);
        }

        internal void ClearTracks()
        {
            _tracks.Clear();
            _onceTracks.Clear();
        }

        /// <summary>
        /// Ends the animations set to play once in an earlier frame: each reports Complete with a loop count of 1.
        /// </summary>
        internal void Update()
        {
            var ended = _onceTracks.Where(track => track.Value < Time.frameCount).Select(track => track.Key).ToList();
            foreach (int trackIndex in ended)
            {
                _onceTracks.Remove(trackIndex);
                _tracks.Remove(trackIndex);
                if (Complete != null)
                {
                    Complete(this, trackIndex, 1);
                }
            }
        }
    }
}

public class SkeletonAnimation : MonoBehaviour
{
    private readonly Spine.AnimationState _state = new Spine.AnimationState();
    private readonly Spine.Skeleton _skeleton = new Spine.Skeleton();

    public Spine.AnimationState state
    {
        get { return _state; }
    }

    public Spine.Skeleton Skeleton
    {
        get { return _skeleton; }
    }

    public void Reset()
    {
        _state.ClearTracks();
    }

    private void Update()
    {
        _state.Update();
    }
}
