// Stand-in for Unity's JsonUtility: hands on to Newtonsoft.Json with Unity's field rules (public fields and
// [SerializeField] non-public fields of serializable types; no properties; [NonSerialized] fields skipped).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json writes a null field of a serializable class as null here, unlike Unity,
        /// which writes an object with default values in its place and never keeps null for such
        /// fields.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(writer, obj);
            return text.ToString();
        }

        /// <summary>
        /// Any T is accepted here, MonoBehaviour and ScriptableObject types included, unlike Unity,
        /// which throws an ArgumentException for types derived from UnityEngine.Object.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        /// <summary>Picks the fields that Unity's serializer would write, base class fields first.</summary>
        class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new Stack<Type>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType) chain.Push(t);
                var members = new List<MemberInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerializedField(f)) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            static bool IsSerializedField(FieldInfo f)
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
                return IsSerializableType(f.FieldType, true);
            }

            static bool IsSerializableType(Type t, bool allowCollection)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (t.IsArray)
                    return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
                // Unity writes object references as instance ids, which mean nothing outside the running game.
                if (typeof(Object).IsAssignableFrom(t)) return false;
                // Unity's own value types (Vector3, Color ...).
                if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) return true;
                return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false);
            }
        }
    }
}
