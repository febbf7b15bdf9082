// Stand-in for Unity's LayerMask: a bit mask of layers, with a layer-name table for NameToLayer and GetMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Only the fields are data (as Unity serializes them); computed properties stay out of JSON.
    [Serializable, Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // Unity's built-in layers; the project's own layers are added by the host through SetLayerName.
        static readonly string[] layerNames = new string[32];

        static LayerMask()
        {
            layerNames[0] = "Default";
            layerNames[1] = "TransparentFX";
            layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water";
            layerNames[5] = "UI";
        }

        /// <summary>Host hook (not Unity API): names a layer, as the project's Tags and Layers settings would.</summary>
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer));
            layerNames[layer] = string.IsNullOrEmpty(name) ? null : name;
        }

        /// <summary>The layer index of the name, or -1 if no layer has it.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (layerNames[i] != null && layerNames[i] == layerName) return i;
            return -1;
        }

        /// <summary>The name of the layer, or "" if it has none.</summary>
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] ?? "" : "";

        /// <summary>The mask with the bits of the named layers set; unknown names are skipped.</summary>
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
