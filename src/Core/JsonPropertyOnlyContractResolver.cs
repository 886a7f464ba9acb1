/*
 * Makes Newtonsoft.Json keep only members marked with JsonPropertyAttribute and drop every other
 * member the default resolver would list; LocationSerializer uses it for writing.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace WorldBuilder.Core
{
    public class JsonPropertyOnlyContractResolver : DefaultContractResolver
    {
        protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization)
                .Where(p => p.AttributeProvider.GetAttributes(typeof(JsonPropertyAttribute), false).Any()).ToList();
        }
    }
}
