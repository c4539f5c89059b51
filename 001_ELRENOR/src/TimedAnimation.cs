/*
 * Describes one clip-based animation to play on a Character: the clip, a duration, the playback
 * speed, the cross-fade length and the props to attach. Playback goes through a SimpleAnimation
 * component on the character's animator object, where the clip is registered under its own name on
 * first use. Each playing method falls back to GameParameters.defaultWork when no clip is set.
 * PlayOn chains StartPlayOn, a wait for the duration and Stop, while SetAdvance freezes the clip
 * at a fraction of its length. SetupInterpolationTo records bone poses before and after sampling a
 * frame, so a SlerpAnim can blend between them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using ELRENOR;

[Serializable]
public struct TimedAnimation
{
    [SerializeField]
    public int duration;
#pragma warning disable 649 
    [SerializeField]
    [PickableAnimation("InGame")]
    private AnimationClip clip;
    [SerializeField]
    [FormerlySerializedAs("fadeLength")]
    private float blendLength;
    [SerializeField]
    private float speed;
    [SerializeField]
    private AnimationPropsSettings[] propsSettings;

    [SerializeField,HideInInspector]
    private bool initialized;
    
    /// <summary>
    /// Copies every field of defaultWork, then SetDefault fills only the unset values. Example: if
    /// defaultWork.duration is 0, new TimedAnimation(5) gets 5; if it is 3, the argument is ignored
    /// and 3 stays. propsSettings is always reset to an empty array, so the default's props are not
    /// inherited.
    /// </summary>
    public TimedAnimation(int duration)
        : this()
    {
        this = ScriptableObjectSingleton<GameParameters>.Instance.defaultWork;
        SetDefault(duration);
    }

    void SetDefault(int duration)
    {
        if (this.duration == 0)
            this.duration = duration;
        // A non-positive blend length becomes 0.3 seconds and a non-positive speed becomes 1.
        if (blendLength <= 0f)
            blendLength = 0.3f;
        if (speed <= 0f)
            speed = 1f;
        propsSettings = new AnimationPropsSettings[] {};
        initialized = true;
    }

    public void StartPlayOn(Character character)
    {
        // Without a clip, the default work plays instead; if it has no clip either, nothing
        // happens.
        if (!clip)
        {
            var gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParameters.defaultWork.clip)
            {
                gameParameters.defaultWork.StartPlayOn(character);
            }
            return;
        }
            
        var simpleAnimation = SimpleAnimation(character);
        if (!simpleAnimation)
            return;
        try
        {
            SimpleAnimation.State state = simpleAnimation.GetState(clip.name);
            // Add the clip if needed
            if (state == null)
            {
                simpleAnimation.AddClip(clip, clip.name);
                state = simpleAnimation[clip.name];
            }

            // Speed is set on every start because the state stays on the component between plays,
            // and SetAdvance leaves it at zero.
            state.speed = speed;

            // Cross-fades from whatever SimpleAnimation was playing over blendLength seconds, then
            // attaches each configured prop.
            simpleAnimation.CrossFade(clip.name, blendLength);
            if (propsSettings != null)
            {
                for (int i = 0; i < propsSettings.Length; i++)
                {
                    character.AddProp(propsSettings[i]);
                }
            }

        }
        catch (Exception e)
        {
            // The error is logged rather than rethrown, so a failed start does not break the
            // caller. Props attached before the error stay attached.
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Scrubs instead of playing: the state's speed is set to 0 and its time to ratio times the
    /// clip length. Example: a 2-second clip at ratio 0.25 is held at 0.5 seconds. No props are
    /// attached here, and one warning is logged if any prop has a timed show or release.
    /// </summary>
    public void SetAdvance(Character character, float ratio)
    {
        if (!clip)
        {
            var gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParameters.defaultWork.clip)
            {
                gameParameters.defaultWork.SetAdvance(character, ratio);
            }
            return;
        }

        var simpleAnimation = SimpleAnimation(character);
        if (simpleAnimation)
        {
            var state = simpleAnimation[clip.name];
            // Add the clip if needed
            if (state == null)
            {
                simpleAnimation.AddClip(clip, clip.name);
                state = simpleAnimation[clip.name];
            }
            state.speed = 0f;

            state.time = state.clip.length * ratio;
            for (var i = 0; i < propsSettings.Length; i++)
            {
                var prop = propsSettings[i];
                if (prop.propShowTime > 0 || prop.propReleaseTime > 0)
                {
                    Debug.LogWarning("Setting the time of an anim with prop with timing isn't recommended");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns null only when there is no clip. Otherwise it gets the component through
    /// EnsureExists, enables it and turns off automatic play, so clips start only from explicit
    /// calls.
    /// </summary>
    private SimpleAnimation SimpleAnimation(Character character)
    {
        if (!clip)
            return null;
        var simpleAnimation = character.characterAnimator.gameObject.EnsureExists<SimpleAnimation>();
        simpleAnimation.enabled = true;
        simpleAnimation.playAutomatically = false;
        return simpleAnimation;
    }

    /// <summary>
    /// onStopped is invoked on every path through this coroutine, including when neither this nor
    /// the default work has a clip. With a positive blendLength, the stop waits that many seconds
    /// before the clip's weight is dropped.
    /// </summary>
    public IEnumerator Stop(Character character, System.Action onStopped = null)
    {
        if (!clip)
        {
            var gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParameters.defaultWork.clip)
            {
                yield return gameParameters.defaultWork.Stop(character, onStopped);
            }
            else
                onStopped?.Invoke();
            yield break;
        }

        var simpleAnimation = SimpleAnimation(character);
        if (simpleAnimation)
        {
            if (blendLength > 0f)
            {
                yield return new WaitForSeconds(blendLength);
                Stop(simpleAnimation, character);
            }
            else
            {
                Stop(simpleAnimation, character);
            }
        }

        onStopped?.Invoke();
    }

    /// <summary>
    /// Stops without a callback. With a positive blendLength, it cross-fades SimpleAnimation to the
    /// clip the character's Animator reports on layer 0 and releases the props, leaving the
    /// component enabled. If the Animator reports no clip, nothing changes. Without blending, it
    /// stops at once.
    /// </summary>
    public void StopPlayOn(Character character)
    {
        if (!clip)
        {
            var gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParameters.defaultWork.clip)
            {
                gameParameters.defaultWork.StopPlayOn(character);
            }
            return;
        }
        
        var simpleAnimation = SimpleAnimation(character);
        if (simpleAnimation)
        {
            if (blendLength > 0f)
            {
                var animator = character.GetAnimator();
                var animatorClipInfo = animator.GetCurrentAnimatorClipInfo(0);
                if (animatorClipInfo.Length > 0)
                {
                    var currentClip = animatorClipInfo[0].clip;
                    var state = simpleAnimation.GetState(currentClip.name);
                    if (state == null)
                    {
                        simpleAnimation.AddClip(currentClip, currentClip.name);
                    }
                    simpleAnimation.CrossFade(currentClip.name, blendLength);
                    RemoveProps(character);
                }
            }
            else
                Stop(simpleAnimation, character);
        }
    }

    /// <summary>
    /// Props are released before this clip's weight is zeroed and the component is disabled.
    /// </summary>
    void Stop(SimpleAnimation simpleAnimation, Character character)
    {
        RemoveProps(character);
        simpleAnimation[clip.name].weight = 0f;
        simpleAnimation.enabled = false;
    }

    /// <summary>
    /// Only props flagged releasePropAtEnd are released, with no positional shift; the others stay
    /// with the character.
    /// </summary>
    void RemoveProps(Character character)
    {
        if (propsSettings != null)
        {
            for (int i = 0; i < propsSettings.Length; i++)
            {
                if(propsSettings[i].releasePropAtEnd)
                    character.ReleaseProp(propsSettings[i], Vector3.zero, false);
            }
        }
    }

    /// <summary>
    /// Example: a duration of 10 with a durationOffset of -4 plays for 6. An offset of -10 or less
    /// gives 0 or below, and the coroutine returns without starting the clip.
    /// </summary>
    public IEnumerator PlayOn(Character character, int durationOffset = 0)
    {
        if (!clip)
        {
            var gameParameters = ScriptableObjectSingleton<GameParameters>.Instance;
            if (gameParameters.defaultWork.clip)
            {
                yield return gameParameters.defaultWork.PlayOn(character, durationOffset);
            }
            
            yield break;
        }
        
        int time = duration + durationOffset;
        if (time <= 0)
            yield break;
        StartPlayOn(character);
        yield return new WaitForDurationInLevel(time);
        yield return Stop(character, null);
    }

    public void SetClip(AnimationClip animClip)
    {
        clip = animClip;
    }

    /// <summary>
    /// Uses Unity's object truth test, so a destroyed clip also counts as no clip.
    /// </summary>
    public bool HasClip()
    {
        return clip;
    }

    public void SampleAnimation(GameObject gameObject, float time)
    {
        if ((bool)clip && (bool)gameObject)
        {
            // Wraps the time into the clip: a 2-second clip sampled at 5 shows the pose at 1
            // second.
            time %= clip.length;
            clip.SampleAnimation(gameObject, time);
        }
    }
    public void SampleAnimation(Character character, float time)
    {
        if (character && character.characterAnimator)
            this.SampleAnimation(character.characterAnimator.gameObject, time);
    }

    /// <summary>
    /// Expects an interpolable made by CreateInterpolable. It records the current bone pose as the
    /// start, poses the character at timeInClip, and records that pose as the end. SetEnd's
    /// Interpolate(0) then restores the start pose, and Interpolate(1) later reaches the sampled
    /// frame.
    /// </summary>
    public void SetupInterpolationTo(IInterpolable interpolable, float timeInClip)
    {
        var slerpAnim = interpolable as SlerpAnim;
        slerpAnim.SetStart();
        SampleAnimation(slerpAnim.character, timeInClip);
        slerpAnim.SetEnd();
    }

    
    public static IInterpolable CreateInterpolable(Character character)
    {
        return new SlerpAnim(character); 
    }
    
    public interface IInterpolable
    {
        void Interpolate(float f);
    }
    
    class SlerpAnim : IInterpolable
    {

        private readonly SlerpInfo[] list;
        public readonly Character character;
        /// <summary>
        /// Collects the Transform named Skeleton and all of its active children, capturing each
        /// one's current local pose.
        /// </summary>
        public SlerpAnim(Character character)
        {
            this.character = character;
            var bones = this.character.transform.FindRecursive("Skeleton").GetComponentsInChildren<Transform>();
            this.list = new SlerpInfo[bones.Length];
            for (var i = 0; i < bones.Length; i++)
            {
                this.list[i] = new SlerpInfo(bones[i]);
            }
        }

        public void SetStart()
        {
            var count = list.Length;
            // Each call goes through the array element, so the struct stored in the array is
            // updated; calling it on a foreach copy would lose the change.
            while (--count >= 0)
                list[count].SetStart();
        }
        public void SetEnd()
        {
            var count = list.Length;
            while (--count >= 0)
                list[count].SetEnd();
            Interpolate(0f);
        }
        

        /// <summary>
        /// foreach copies each struct, which works here because Slerp only writes to the bone
        /// Transform the struct references.
        /// </summary>
        public void Interpolate(float f)
        {
            foreach (var info in list)
                info.Slerp(f);
        }

        private struct SlerpInfo
        {
            public Transform bone;
            public Quaternion startRot,endRot;
            public Vector3 startPos,endPos;
            public bool turned;
            public bool moved;

            public SlerpInfo(Transform bone)
            {
                this.bone = bone;
                endRot = startRot = bone.localRotation;
                endPos = startPos = bone.localPosition;
                turned = false;
                moved = false;
            }

            public void SetStart()
            {
                startRot = bone.localRotation;
                startPos = bone.localPosition;
            }

            /// <summary>
            /// Flags a bone only if sampling changed its rotation or position, using Unity's
            /// approximate Quaternion equality. Unchanged bones keep their old end values, but
            /// Slerp skips them.
            /// </summary>
            public void SetEnd()
            {
                var end = bone.localRotation;
                turned = end != startRot;
                var endP = bone.localPosition;
                moved = endP != startPos;
                if (turned || moved)
                {
                    if (turned)
                        endRot = end;
                    if (moved)
                        endPos = endP;
                }
            }

            /// <summary>
            /// Example: f of 0.5 puts a flagged bone halfway between its start and end; unflagged
            /// bones are left to whatever else moves them.
            /// </summary>
            public void Slerp(float f)
            {
                if (turned)
                    bone.localRotation = Quaternion.Slerp(startRot, endRot, f);
                if (moved)
                    bone.localPosition = Vector3.Lerp(startPos, endPos, f);
            }
        }

    }
}
