/*
 * One asset entry as written to JSON: its AssetTypes value, file name and Guid string.
 */
using Newtonsoft.Json;
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Plugins.Serialization
{
    public class AssetExport
    {
        [JsonProperty]
        public AssetTypes AssetType;

        [JsonProperty]
        public string AssetFilename;

        [JsonProperty]
        public string Guid;
    }
}
