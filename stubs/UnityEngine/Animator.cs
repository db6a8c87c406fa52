// Stand-in for UnityEngine's Animator. Each layer has a current state whose normalizedTime grows
// by deltaTime / length (1 s unless the scene gives a length). The scene may declare, as the
// controller and clips did in assets, which state a state leads to when it ends and which
// method an animation event calls at a normalized time.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => this.name == name || (this.name != null && this.name.EndsWith("." + name));
    }

    public class Animator : Behaviour
    {
        class Layer
        {
            public string state;
            public float time;
            public bool fresh;
        }

        readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
        readonly Dictionary<string, string> nextStates = new Dictionary<string, string>();
        readonly List<(string state, float at, Action action)> events = new List<(string, float, Action)>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Scene data: the state that plays from its start whenever the animator is enabled.</summary>
        public string defaultState { get; set; }

        /// <summary>Scene data: the state's clip length in seconds.</summary>
        public void SetLength(string state, float seconds) => lengths[state] = seconds;

        /// <summary>Scene data: the state that follows when this one ends.</summary>
        public void SetNext(string state, string next) => nextStates[state] = next;

        /// <summary>Scene data: what the clip does at a normalized time, an animation event or an
        /// object it shows or hides.</summary>
        public void AddEvent(string state, float normalizedTime, Action action) => events.Add((state, normalizedTime, action));

        void OnEnable()
        {
            layers.Clear();
            if (defaultState != null)
                Play(defaultState, 0, 0);
        }

        Layer Get(int layer) => layers.TryGetValue(layer < 0 ? 0 : layer, out var l) ? l : layers[layer < 0 ? 0 : layer] = new Layer();

        float Length(string state) => state != null && lengths.TryGetValue(state, out var s) ? s : 1;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            var l = Get(layer);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (l.state == stateName)
                    return;
                normalizedTime = 0;
            }
            l.state = stateName;
            l.time = normalizedTime;
            l.fresh = true;
        }

        /// <summary>A hash of 0 plays the current state again.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(Get(layer).state, layer, normalizedTime);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0);

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) =>
            Play(stateName, layer, normalizedTimeOffset);

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => Play(stateName, layer, 0);

        public void SetBool(string name, bool value) => bools[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = Get(layerIndex);
            return new AnimatorStateInfo { name = l.state, normalizedTime = l.time, length = Length(l.state) };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var l = Get(layerIndex);
            if (l.state == null)
                return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = l.state, length = Length(l.state) } } };
        }

        public void Update(float deltaTime)
        {
            foreach (var (index, l) in layers.ToList())
            {
                if (l.state == null)
                    continue;
                string state = l.state;
                float from = l.fresh ? l.time - 1e-6f : l.time;
                l.fresh = false;
                l.time += deltaTime / Length(state);
                foreach (var e in events.Where(e => e.state == state && e.at > from && e.at <= l.time).ToList())
                {
                    try
                    {
                        e.action();
                    }
                    catch (Exception ex)
                    {
                        Engine.Error(ex);
                    }
                    if (l.state != state)
                        break;
                }
                if (l.state == state && l.time >= 1 && nextStates.TryGetValue(state, out var next))
                    Play(next, index, 0);
            }
        }
    }
}
