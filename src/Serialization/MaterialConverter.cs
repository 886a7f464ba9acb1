/*
 * ReadJson builds a new Material from the shader found by name. It then sets each entry of
 * "Colors" with SetColor, decoding the value through the serializer so that a registered Color
 * converter applies, and sets each entry of "Floats" with SetFloat. A missing or non-object
 * "Colors" or "Floats" counts as empty. Writing is turned off, and WriteJson throws.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Scripts.Serialization
{
    // Reads {"Shader": name, "Colors": {property: colour}, "Floats": {property: value}} into a Material.
    public class MaterialConverter : JsonConverter<Material>
    {
        public override bool CanWrite => false;

        public override Material ReadJson(JsonReader reader, Type objectType, Material existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            var material = new Material(Shader.Find((string)jObject["Shader"]));

            foreach (var color in (jObject["Colors"] as JObject ?? new JObject()).Properties())
            {
                material.SetColor(color.Name, color.Value.ToObject<Color>(serializer));
            }

            foreach (var value in (jObject["Floats"] as JObject ?? new JObject()).Properties())
            {
                material.SetFloat(value.Name, (float)value.Value);
            }

            return material;
        }

        public override void WriteJson(JsonWriter writer, Material value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
