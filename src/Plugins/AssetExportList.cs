/*
 * The JSON form of a list of asset exports; the list starts empty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WorldBuilder.Plugins.Serialization
{
    public class AssetExportList
    {
        [JsonProperty]
        public List<AssetExport> Assets = new List<AssetExport>();
    }
}
