/*
 * CanConvert accepts DataComponentBase and every subtype. WriteJson writes "$type" first, as the
 * type's full name and assembly name, then each property the JsonPropertyOnlyContractResolver
 * yields, passing values through the outer serializer so its converters still apply to them.
 * ReadJson loads the object, resolves and checks "$type", removes it and populates a new instance
 * of that type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using WorldBuilder.Core;
using WorldBuilder.Core.Components;

namespace Scripts.Serialization
{
    // Writes a data component as its "$type" and its [JsonProperty] members; reads it back as a detached component.
    public class DataComponentBaseConverter : JsonConverter
    {
        private const string TYPE_PROPERTY = "$type";
        private static readonly JsonPropertyOnlyContractResolver s_ContractResolver = new JsonPropertyOnlyContractResolver();

        public override bool CanConvert(Type objectType)
        {
            return typeof(DataComponentBase).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var type = value.GetType();
            var contract = (JsonObjectContract)s_ContractResolver.ResolveContract(type);

            writer.WriteStartObject();
            writer.WritePropertyName(TYPE_PROPERTY);
            writer.WriteValue(type.FullName + ", " + type.Assembly.GetName().Name);
            foreach (var property in contract.Properties)
            {
                writer.WritePropertyName(property.PropertyName);
                serializer.Serialize(writer, property.ValueProvider.GetValue(value));
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // This takes the "FullName, AssemblyName" form that WriteJson writes; a missing
            // "$type" gives a null name, on which Type.GetType throws, and an unknown name throws
            // because of the true argument.
            var type = Type.GetType((string)jObject[TYPE_PROPERTY], true);
            if (!objectType.IsAssignableFrom(type))
            {
                throw new JsonSerializationException("Type is not a " + objectType.Name + ": " + type);
            }
            // Removed before Populate so that the type name is not read as a member value.
            jObject.Remove(TYPE_PROPERTY);

            var component = Activator.CreateInstance(type);
            serializer.Populate(jObject.CreateReader(), component);
            return component;
        }
    }
}
