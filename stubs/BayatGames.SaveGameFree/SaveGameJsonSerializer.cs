// Stand-in for BayatGames.SaveGameFree.Serializers: the serializer interface and the JSON serializer
// (System.Text.Json). Like the engine's serialization it writes public fields and [SerializeField]
// non-public fields (not [NonSerialized] ones, nor references to engine objects), with lists,
// dictionaries and enums (by name); the anti-cheat Protected types are written as their plain value.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using OPS.AntiCheat.Field;
using UnityEngine;

namespace BayatGames.SaveGameFree.Serializers
{
    public interface ISaveGameSerializer
    {
        void Serialize<T>(T obj, Stream stream, Encoding encoding);
        T Deserialize<T>(Stream stream, Encoding encoding);
    }

    public class SaveGameJsonSerializer : ISaveGameSerializer
    {
        internal static readonly JsonSerializerOptions s_Options = CreateOptions();

        public void Serialize<T>(T obj, Stream stream, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(JsonSerializer.Serialize(obj, s_Options));
            stream.Write(bytes, 0, bytes.Length);
        }

        public T Deserialize<T>(Stream stream, Encoding encoding)
        {
            using var reader = new StreamReader(stream, encoding, false, 4096, true);
            return JsonSerializer.Deserialize<T>(reader.ReadToEnd(), s_Options);
        }

        static JsonSerializerOptions CreateOptions()
        {
            var options = new JsonSerializerOptions
            {
                IncludeFields = true,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { EngineFieldRules } },
            };
            options.Converters.Add(new JsonStringEnumConverter());
            options.Converters.Add(new PlainValueConverter<ProtectedInt32, int>(p => p, v => v));
            options.Converters.Add(new PlainValueConverter<ProtectedFloat, float>(p => p, v => v));
            options.Converters.Add(new PlainValueConverter<ProtectedDouble, double>(p => p, v => v));
            options.Converters.Add(new PlainValueConverter<ProtectedBool, bool>(p => p, v => v));
            options.Converters.Add(new PlainValueConverter<ProtectedString, string>(p => p, v => v));
            return options;
        }

        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool Skipped(FieldInfo f) => f.IsDefined(typeof(NonSerializedAttribute)) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType);

        /// <summary>Serialized members are the fields the engine would serialize; classes without a public parameterless constructor use their private one.</summary>
        static void EngineFieldRules(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            var type = info.Type;
            if (info.CreateObject == null && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes) != null)
                info.CreateObject = () => Activator.CreateInstance(type, true);
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo f) || Skipped(f)) info.Properties.RemoveAt(i);
            var names = info.Properties.Select(p => p.Name).ToHashSet();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(InstanceFields))
                {
                    if (f.IsPublic || Skipped(f) || f.GetCustomAttribute<SerializeField>() == null || !names.Add(f.Name)) continue;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = f.GetValue;
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
        }
    }

    /// <summary>Writes a wrapper type as the plain value it converts to and from.</summary>
    sealed class PlainValueConverter<TWrapper, TPlain> : JsonConverter<TWrapper>
    {
        readonly Func<TWrapper, TPlain> m_ToPlain;
        readonly Func<TPlain, TWrapper> m_FromPlain;
        public PlainValueConverter(Func<TWrapper, TPlain> toPlain, Func<TPlain, TWrapper> fromPlain) { m_ToPlain = toPlain; m_FromPlain = fromPlain; }
        public override TWrapper Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => m_FromPlain(JsonSerializer.Deserialize<TPlain>(ref reader, options));
        public override void Write(Utf8JsonWriter writer, TWrapper value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, m_ToPlain(value), options);
    }
}
