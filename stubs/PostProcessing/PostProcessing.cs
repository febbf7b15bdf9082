// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): volumes, profiles and effect settings as plain holders; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    // An effect parameter with its value and whether the profile overrides it.
    [Serializable]
    public class ParameterOverride<T>
    {
        public T value;
        public bool overrideState;

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }

    // Base of every effect's settings kept in a profile.
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { overrideState = true, value = false };
    }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
    }

    // A set of effect settings, at most one of each type.
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        // Adds new settings of type T (the host builds profiles this way).
        public T AddSettings<T>() where T : PostProcessEffectSettings
        {
            if (TryGetSettings(out T _))
                throw new InvalidOperationException("An effect of type " + typeof(T) + " already exists in the profile");
            T effect = CreateInstance<T>();
            effect.name = typeof(T).Name;
            settings.Add(effect);
            return effect;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            TryGetSettings(out T effect);
            return effect;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings effect in settings)
            {
                if (effect is T found)
                {
                    outSetting = found;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }
    }

    // A volume that blends its profile in by weight (global or within its colliders).
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        public float weight = 1f;

        [NonSerialized] PostProcessProfile instanceProfile;

        // The volume's own profile; until one is set, the shared profile.
        public PostProcessProfile profile
        {
            get => instanceProfile != null ? instanceProfile : sharedProfile;
            set => instanceProfile = value;
        }
    }
}
