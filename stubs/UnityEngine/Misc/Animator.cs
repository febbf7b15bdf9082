// Stand-in for Unity's Animator, AnimatorStateInfo and RuntimeAnimatorController: nothing is animated;
// the Animator keeps its parameters, enters its controller's default state when it becomes active,
// Play/SetTrigger make the named state current on a layer, and the state's normalizedTime runs on with
// Time.time, so scripts that wait for a state move on.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>What the stand-in knows of an animator controller asset: its states' lengths and which
    /// state a trigger starts. Unknown states last 1 s; an unmapped trigger starts the state of its own
    /// name on layer 0.</summary>
    public class RuntimeAnimatorController : Object
    {
        Dictionary<int, float> stateLengths = new Dictionary<int, float>();
        Dictionary<int, (int state, int layer)> triggerTargets = new Dictionary<int, (int, int)>();
        internal int defaultState;

        /// <summary>Host hook: Unity makes controllers from assets; the host makes one in code.</summary>
        public RuntimeAnimatorController() { }

        /// <summary>Host hook: the length in seconds of a state's clip (at speed 1).</summary>
        public void SetStateLength(string state, float seconds) => stateLengths[Animator.StringToHash(state)] = seconds;

        /// <summary>Host hook: the state that a trigger starts, and on which layer; a null state means the
        /// trigger starts no state (it stays set until reset).</summary>
        public void MapTrigger(string trigger, string state, int layer = 0)
            => triggerTargets[Animator.StringToHash(trigger)] = (state == null ? 0 : Animator.StringToHash(state), layer);

        /// <summary>Host hook: the default state of the base layer, which an Animator enters when it starts
        /// or its object is activated again.</summary>
        public void SetDefaultState(string state) => defaultState = Animator.StringToHash(state);

        internal float LengthOf(int stateHash) => stateLengths.TryGetValue(stateHash, out float s) ? s : 1f;

        internal (int state, int layer) TargetOf(int triggerHash)
            => triggerTargets.TryGetValue(triggerHash, out var target) ? target : (triggerHash, 0);
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float normalized;
        internal float stateLength;

        public int shortNameHash => hash;
        public float normalizedTime => normalized;
        public float length => stateLength;

        /// <summary>Matches the state's name, alone or after its layer ("Base Layer.Idle").</summary>
        public bool IsName(string name)
        {
            if (Animator.StringToHash(name) == hash) return true;
            int dot = name.LastIndexOf('.');
            return dot >= 0 && Animator.StringToHash(name.Substring(dot + 1)) == hash;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        class LayerState { public int hash; public float startedAt; public float startNormalized; }

        [NonSerialized] Dictionary<int, object> parameters;
        [NonSerialized] Dictionary<int, LayerState> layers;
        [NonSerialized] float lookAtWeight;
        [NonSerialized] Vector3 lookAtPosition;

        Dictionary<int, object> Parameters => parameters ??= new Dictionary<int, object>();

        /// <summary>A deterministic 32-bit hash of the name (FNV-1a over its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            return (int)h;
        }

        // ----- parameters -----

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Parameters.TryGetValue(id, out object v) && v is bool b && b;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Parameters.TryGetValue(id, out object v) && v is float f ? f : 0f;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>The trigger's transition is taken at once: its state becomes current and the trigger is used up.</summary>
        public void SetTrigger(int id)
        {
            var (state, layer) = runtimeAnimatorController != null ? runtimeAnimatorController.TargetOf(id) : (id, 0);
            if (state == 0) { Parameters[id] = true; return; }
            Parameters[id] = false;
            StartState(state, layer, 0f);
        }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => Parameters[id] = false;

        // ----- states -----

        /// <summary>As Unity: an Animator that becomes active starts over in its controller's default state.</summary>
        internal override void Activated()
        {
            layers = null;
            if (runtimeAnimatorController != null && runtimeAnimatorController.defaultState != 0)
                StartState(runtimeAnimatorController.defaultState, 0, 0f);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>As Unity: without a normalizedTime, playing the state that is already current leaves it running.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer < 0) layer = 0;
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (Layer(layer).hash == stateNameHash) return;
                normalizedTime = 0f;
            }
            StartState(stateNameHash, layer, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            float length = LengthOf(s.hash);
            float normalized = s.startNormalized + (length > 0f ? (Time.time - s.startedAt) / length : 1f);
            return new AnimatorStateInfo { hash = s.hash, normalized = normalized, stateLength = length };
        }

        /// <summary>Ends the recorder's playback mode; the stand-in records nothing, so nothing changes.</summary>
        public void StopPlayback() { }

        // Inverse kinematics is not simulated; the values are kept.
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;

        float LengthOf(int stateHash) => runtimeAnimatorController != null ? runtimeAnimatorController.LengthOf(stateHash) : 1f;

        LayerState Layer(int index)
        {
            layers ??= new Dictionary<int, LayerState>();
            if (!layers.TryGetValue(index, out LayerState s))
                layers[index] = s = new LayerState { startedAt = Time.time };
            return s;
        }

        void StartState(int stateHash, int layer, float normalizedTime)
        {
            LayerState s = Layer(layer);
            s.hash = stateHash;
            s.startedAt = Time.time;
            s.startNormalized = normalizedTime;
        }
    }
}
