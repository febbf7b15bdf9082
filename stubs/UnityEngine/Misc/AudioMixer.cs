// Stand-in for Unity's AudioMixer (UnityEngine.Audio): no mixing; it keeps its exposed parameters by name.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Host hook: Unity makes mixers from assets; the host makes one and registers it with Resources.</summary>
        public AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
