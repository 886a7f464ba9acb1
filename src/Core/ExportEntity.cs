/*
 * Holds one exported entity: an identifier plus its data components, written and read under the
 * JSON names EntityIdentifier and DataComponents.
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
    
        [JsonProperty("DataComponents")]
        private List<WorldBuilder.Core.Components.DataComponentBase> m_DataComponents;

        /// <summary>
        /// The list is stored as given, not copied, and GetDataComponents returns that same
        /// instance, so a change made through either is seen by both.
        /// </summary>
        public ExportEntity(string entityIdentifier, List<WorldBuilder.Core.Components.DataComponentBase> mDataComponents)
        {
            m_EntityIdentifier = entityIdentifier;
            m_DataComponents = mDataComponents;
        }

        public string GetEntityIdentifier()
        {
            return m_EntityIdentifier;
        }
        public List<WorldBuilder.Core.Components.DataComponentBase> GetDataComponents()
        {
            return m_DataComponents;
        }

    }
}
