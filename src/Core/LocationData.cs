using System.Collections.Generic;
using Newtonsoft.Json;

namespace WorldBuilder.Core
{
    public class LocationData
    {
        [JsonProperty]
        public string LocationName;

        [JsonProperty]
        public string LocationFile;

        [JsonProperty]
        public string AssetExportListFile;

        [JsonProperty]
        public string LocationLogicFile;

        [JsonProperty]
        public string AssetArchiveFile;

        [JsonProperty]
        public string SkyboxAssetId;

        [JsonProperty]
        public SunData SunData = new SunData();

        [JsonProperty]
        public StartPointData StartPointData = new StartPointData();

        [JsonProperty]
        public List<string> Signals = new List<string>();
    }
}
