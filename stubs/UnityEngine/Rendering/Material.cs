// Stand-in for Unity's Material, Shader, Texture, Texture2D and Sprite: nothing is drawn; a material keeps
// its shader and the values set on it by property id.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        /// <summary>The renderer whose own copy this is (see Renderer.material); null for a shared material.</summary>
        [NonSerialized] internal Renderer owner;
        Dictionary<int, object> values = new Dictionary<int, object>();
        public Shader shader;

        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            values = new Dictionary<int, object>(source.values);
            mainOffset = source.mainOffset;
            mainScale = source.mainScale;
        }

        static readonly int ColorId = Shader.PropertyToID("_Color");

        /// <summary>True when the shader declares the property or a value was set on this material.</summary>
        public bool HasProperty(int nameID) => values.ContainsKey(nameID) || (shader != null && shader.Declares(nameID));
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        T Get<T>(int id, T unset) => values.TryGetValue(id, out object v) && v is T t ? t : unset;

        // A colour never set reads white, the usual shader default for colour properties.
        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }
        public Color GetColor(int nameID) => Get(nameID, Color.white);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public float GetFloat(int nameID) => Get(nameID, 0f);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        Vector2 mainOffset = Vector2.zero, mainScale = Vector2.one;
        public Vector2 mainTextureOffset { get => mainOffset; set => mainOffset = value; }
        public Vector2 mainTextureScale { get => mainScale; set => mainScale = value; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        HashSet<int> declared = new HashSet<int>();

        Shader() { }
        /// <summary>Host hook: Unity loads shaders from assets; here the host makes one with the property names
        /// it declares (what Material.HasProperty answers).</summary>
        public Shader(string name, params string[] properties)
        {
            this.name = name;
            foreach (string p in properties) declared.Add(PropertyToID(p));
        }

        internal bool Declares(int id) => declared.Contains(id);

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public sealed class Sprite : Object { }
}
