// Stand-in for Unity's engine: JsonUtility over the fields Unity serializes, handed on to Newtonsoft.Json (see Object.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Public fields and [SerializeField] private ones, never properties; fields missing from the JSON keep their defaults.
    /// As Unity writes them, null strings come out as "".
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            // As Unity's serializer reads what fits: a value of the wrong kind for its field (an array
            // where an object is declared) is skipped and the field keeps its default.
            Error = (sender, e) => { if (e.ErrorContext.Error is JsonSerializationException && e.ErrorContext.Member != null) e.ErrorContext.Handled = true; }
        };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        public static string ToJson(object obj) { return obj == null ? string.Empty : JsonConvert.SerializeObject(obj, settings); }

        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                var names = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && names.Add(f.Name))
                            list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                if (p.PropertyType == typeof(string)) p.ValueProvider = new NullAsEmpty(p.ValueProvider);
                return p;
            }
        }

        sealed class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner;

            public NullAsEmpty(IValueProvider inner) { this.inner = inner; }

            public object GetValue(object target) { return inner.GetValue(target) ?? string.Empty; }

            public void SetValue(object target, object value) { inner.SetValue(target, value); }
        }
    }
}
