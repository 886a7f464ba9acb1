using System.Collections.Generic;
using Newtonsoft.Json;

namespace WorldBuilder.Core.Components
{
    public class VisualObjectData : DataComponentBase
    {
        [JsonProperty]
        public string AssetGuid;

        public override List<string> GetAssetReferences()
        {
            return new List<string> { AssetGuid };
        }
    }
}
