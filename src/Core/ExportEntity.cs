/*
 * Pairs an entity identifier with its data components as a JSON-serializable record, exposing both
 * through getters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WorldBuilder.Core.Components;
using WorldBuilder.Serialization;

namespace WorldBuilder.Core
{
    public class ExportEntity
    {
        [JsonProperty("EntityIdentifier")]
        private string m_EntityIdentifier;
    
        /// <summary>
        /// The list is stored as passed, not copied, so callers share it with this instance.
        /// </summary>
        [JsonProperty("DataComponents")]
        private List<DataComponentBase> m_DataComponents;

        public ExportEntity(string entityIdentifier, List<DataComponentBase> dataComponents)
        {
            m_EntityIdentifier = entityIdentifier;
            m_DataComponents = dataComponents;
        }

        public string GetEntityIdentifier()
        {
            return m_EntityIdentifier;
        }
        public List<DataComponentBase> GetDataComponents()
        {
            return m_DataComponents;
        }

    }
}
