/*
 * Stand-in of Unity's legacy Animation: clips with a length (and events) from the view, one
 * AnimationState per clip whose time advances with the frames; a clip that is not looping stops
 * at its end. Nothing is animated on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public sealed class AnimationState
    {
        internal AnimationClip mClip;
        internal string mName;
        public float time;
        public float speed = 1f;
        public bool enabled;
        public float weight;
        public WrapMode wrapMode;
        public int layer;

        public string name { get { return mName; } }
        public float length { get { return mClip == null ? 0f : mClip.length; } }
        public AnimationClip clip { get { return mClip; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool animatePhysics;
        public AnimationCullingType cullingType;
        public Bounds localBounds;
        private List<AnimationState> mStates;
        private bool mAutoPlayed;

        private List<AnimationState> States
        {
            get
            {
                if (mStates == null)
                {
                    mStates = new List<AnimationState>();
                    foreach (AnimationClip c in clips) if (c != null) AddClip(c, c.name);
                    if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
                }
                return mStates;
            }
        }

        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
        public int GetClipCount() { return States.Count; }

        public bool isPlaying { get { return States.Exists(s => s.enabled); } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            foreach (AnimationState o in States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false;
            s.enabled = true;
            s.weight = 1f;
            return true;
        }
        /// <summary>
        /// Unity fades the clip in over fadeLength; here the clip plays at once and the fade is
        /// ignored, as Blend below also sets its weight at once.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation, float targetWeight, float fadeLength) { AnimationState s = this[animation]; if (s != null) { s.enabled = true; s.weight = targetWeight; } }
        /// <summary>
        /// Unity plays a queued copy of the state and returns that copy; here the clip's own state
        /// is returned and only one queued name is held, so a second queued call replaces the
        /// first.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode); else mQueued = animation;
            return this[animation];
        }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return PlayQueued(animation, queue, mode); }
        private string mQueued;

        public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        /// <summary>
        /// Both do nothing in this stub, unlike Unity, where Sample evaluates the animation's
        /// current state at once.
        /// </summary>
        public void Sample() { }
        public void SyncLayer(int layer) { }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            States.Add(new AnimationState { mClip = clip, mName = newName, wrapMode = clip.wrapMode });
        }
        /// <summary>
        /// The frame range and the loop frame are ignored and the whole clip is added, where Unity
        /// adds only those frames.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }
        public void RemoveClip(AnimationClip clip) { States.RemoveAll(s => s.clip == clip); }
        public void RemoveClip(string clipName) { if (mStates != null) mStates.RemoveAll(s => s.name == clipName); }

        /// <summary>Advances the playing states, fires the clip events passed, stops clips that end.</summary>
        internal void Step(float dt)
        {
            if (!mAutoPlayed) { mAutoPlayed = true; if (playAutomatically && clip != null && !isPlaying) Play(); }
            foreach (AnimationState s in States.ToArray())
            {
                if (!s.enabled) continue;
                float before = s.time;
                s.time += dt * s.speed;
                foreach (AnimationEvent e in s.clip.events)
                {
                    if (e.time > before && e.time <= s.time || before == 0f && e.time == 0f) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                }
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) continue;
                if (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)
                {
                    s.enabled = false;
                    s.time = 0f;
                    if (mQueued != null) { string q = mQueued; mQueued = null; Play(q); }
                }
            }
        }
    }
}
