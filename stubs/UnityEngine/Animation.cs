// Stand-in for the Unity engine (UnityEngine): Animator kept as a record of its parameters, triggers
// and current state; no animation is evaluated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        public float length, normalizedTime;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly List<string> triggers = new List<string>();
        public string stateName;
        public float normalizedTime;

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        public void SetTrigger(string name) { triggers.Add(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            this.stateName = stateName;
            if (!float.IsNegativeInfinity(normalizedTime)) this.normalizedTime = normalizedTime;
        }

        AnimationClip Clip()
        {
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            if (clips == null || clips.Length == 0) return null;
            foreach (var c in clips) if (c != null && c.name == stateName) return c;
            return clips[0];
        }

        /// <summary>
        /// Only normalizedTime moves, by deltaTime over the length of the clip named as stateName,
        /// or else the first clip; 0.5 s on a 2 s clip adds 0.25. No state machine or transition
        /// runs.
        /// </summary>
        public void Update(float deltaTime)
        {
            AnimationClip clip = Clip();
            if (clip != null && clip.length > 0) normalizedTime += deltaTime / clip.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = Clip();
            return new AnimatorStateInfo { length = clip != null ? clip.length : 0, normalizedTime = normalizedTime };
        }
    }
}
