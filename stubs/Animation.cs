// Plain stand-in for the Unity engine's animation: a state machine with timed states, no poses.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class Animation : Behaviour
    {
        private float time;

        public AnimationClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0;

            isPlaying = true;
        }

        internal override void Tick(float deltaTime)
        {
            if (isPlaying && (time += deltaTime) >= clip.length)
                isPlaying = false;
        }
    }

    /// <summary>
    /// Starts in "Movement". A trigger that the scene registers enters its state; when that state's
    /// time is up the animator is, for one frame, in "state -> Movement", then in Movement again.
    /// </summary>
    public class Animator : Behaviour
    {
        private Dictionary<int, (string state, float length)> triggers = new Dictionary<int, (string, float)>();

        private string pending, transition;

        private float time, length;

        internal Dictionary<int, object> parameters = new Dictionary<int, object>();

        internal string state = "Movement";

        internal void AddState(string trigger, string state, float length) => triggers[StringToHash(trigger)] = (state, length);

        /// <summary>
        /// string.GetHashCode is randomized per process on .NET Core, so these ids can differ
        /// between runs, unlike Unity's hash; ids are only compared within one run here.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void SetFloat(int id, float value) => parameters[id] = value;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetBool(int id, bool value) => parameters[id] = value;

        public void SetTrigger(int id)
        {
            if (triggers.TryGetValue(id, out var target))
                (pending, length) = target;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        /// <summary>
        /// These three ignore layerIndex because the stub has a single layer, whereas Unity reads
        /// the layer that is asked for.
        /// </summary>
        public bool IsInTransition(int layerIndex) => transition != null;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => new AnimatorTransitionInfo { name = transition };

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state, normalizedTime = time / length };

        internal override Component Copy()
        {
            Animator copy = (Animator)base.Copy();

            copy.parameters = new Dictionary<int, object>(parameters);

            return copy;
        }

        internal override void Tick(float deltaTime)
        {
            transition = null;

            if (pending != null)
            {
                (state, pending, time) = (pending, null, 0);
            }
            else if (state != "Movement" && (time += deltaTime) >= length)
            {
                (transition, state) = (state + " -> Movement", "Movement");
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public float normalizedTime;

        public bool IsName(string name) => this.name == name;
    }

    public struct AnimatorTransitionInfo
    {
        internal string name;

        public bool IsName(string name) => this.name == name;
    }
}
