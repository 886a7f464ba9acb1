/*
 * The base class pairs a subclass's ToFloats and FromFloats with the field names given to its
 * constructor, by position: the i-th float is written under the i-th name, and reading looks each
 * name up in the JSON object and casts it to float. The four subclasses cover Vector3, Vector4,
 * Color and Unity.Mathematics float3; the vectors use x, y, z and w where needed, and Color uses
 * r, g, b, a.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Unity.Mathematics;
using UnityEngine;

namespace Scripts.Serialization
{
    // Reads and writes a value as an object of named float fields, such as {"x": 1, "y": 2, "z": 3}.
    public abstract class FloatFieldsConverter<T> : JsonConverter<T>
    {
        private readonly string[] m_FieldNames;

        protected FloatFieldsConverter(params string[] fieldNames)
        {
            m_FieldNames = fieldNames;
        }

        protected abstract float[] ToFloats(T value);
        protected abstract T FromFloats(float[] values);

        public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
        {
            var values = ToFloats(value);
            writer.WriteStartObject();
            // The loop runs over the floats, not the names, so ToFloats must return no more values
            // than there are names, or m_FieldNames[i] throws.
            for (int i = 0; i < values.Length; i++)
            {
                writer.WritePropertyName(m_FieldNames[i]);
                writer.WriteValue(values[i]);
            }
            writer.WriteEndObject();
        }

        public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // Names are looked up case-sensitively and extra properties are ignored; a missing
            // name gives a null token, and the float cast throws on it. Example: {"x": 1, "y": 2,
            // "z": 3} with names x, y, z gives [1, 2, 3], which Vector3Converter turns into (1, 2,
            // 3).
            return FromFloats(m_FieldNames.Select(name => (float)jObject[name]).ToArray());
        }
    }

    public class Vector3Converter : FloatFieldsConverter<Vector3>
    {
        public Vector3Converter() : base("x", "y", "z") { }
        protected override float[] ToFloats(Vector3 v) => new[] { v.x, v.y, v.z };
        protected override Vector3 FromFloats(float[] f) => new Vector3(f[0], f[1], f[2]);
    }

    public class Vector4Converter : FloatFieldsConverter<Vector4>
    {
        public Vector4Converter() : base("x", "y", "z", "w") { }
        protected override float[] ToFloats(Vector4 v) => new[] { v.x, v.y, v.z, v.w };
        protected override Vector4 FromFloats(float[] f) => new Vector4(f[0], f[1], f[2], f[3]);
    }

    public class ColorConverter : FloatFieldsConverter<Color>
    {
        public ColorConverter() : base("r", "g", "b", "a") { }
        protected override float[] ToFloats(Color c) => new[] { c.r, c.g, c.b, c.a };
        protected override Color FromFloats(float[] f) => new Color(f[0], f[1], f[2], f[3]);
    }

    public class Float3Converter : FloatFieldsConverter<float3>
    {
        public Float3Converter() : base("x", "y", "z") { }
        protected override float[] ToFloats(float3 v) => new[] { v.x, v.y, v.z };
        protected override float3 FromFloats(float[] f) => new float3(f[0], f[1], f[2]);
    }
}
