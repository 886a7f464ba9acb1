/*
 * Each read creates a fresh WBMaterial through ScriptableObject.CreateInstance, the way a
 * ScriptableObject must be made, and fills its members from the JSON with Populate; any existing
 * value is ignored. Writing is turned off, and WriteJson throws.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.AssetManagment;

namespace Scripts.Serialization
{
    // Reads {"name": ..., "Material": ...} into a new WBMaterial.
    public class WBMaterialConverter : JsonConverter<WBMaterial>
    {
        public override bool CanWrite => false;

        public override WBMaterial ReadJson(JsonReader reader, Type objectType, WBMaterial existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var wbMaterial = ScriptableObject.CreateInstance<WBMaterial>();
            serializer.Populate(reader, wbMaterial);
            return wbMaterial;
        }

        public override void WriteJson(JsonWriter writer, WBMaterial value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
