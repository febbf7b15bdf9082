// Stand-in for Unity's Gradient: colour and alpha keys blended linearly by Evaluate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        // A new Gradient is opaque white, as in Unity.
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set
            {
                var sorted = new List<GradientColorKey>(value);
                sorted.Sort((a, b) => a.time.CompareTo(b.time));
                m_ColorKeys = sorted.ToArray();
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set
            {
                var sorted = new List<GradientAlphaKey>(value);
                sorted.Sort((a, b) => a.time.CompareTo(b.time));
                m_AlphaKeys = sorted.ToArray();
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>The colour at time (0..1): colour and alpha each blend linearly between their nearest keys.</summary>
        public Color Evaluate(float time)
        {
            // Keys always blend linearly here. Unity's Gradient also has a mode property that can
            // make Evaluate step between keys instead, and this stub has no such property.
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                int i = Segment(m_ColorKeys.Length, k => m_ColorKeys[k].time, time, out float t);
                c = Color.LerpUnclamped(m_ColorKeys[i].color, m_ColorKeys[Math.Min(i + 1, m_ColorKeys.Length - 1)].color, t);
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                int i = Segment(m_AlphaKeys.Length, k => m_AlphaKeys[k].time, time, out float t);
                alpha = Mathf.LerpUnclamped(m_AlphaKeys[i].alpha, m_AlphaKeys[Math.Min(i + 1, m_AlphaKeys.Length - 1)].alpha, t);
            }
            c.a = alpha;
            return c;
        }

        // Finds the key before 'time' and how far (0..1) time lies towards the next key.
        static int Segment(int count, Func<int, float> timeOf, float time, out float t)
        {
            t = 0f;
            if (time <= timeOf(0)) return 0;
            if (time >= timeOf(count - 1)) return count - 1;
            int i = 0;
            while (time > timeOf(i + 1)) i++;
            float span = timeOf(i + 1) - timeOf(i);
            t = span > 0f ? (time - timeOf(i)) / span : 1f;
            return i;
        }
    }
}
