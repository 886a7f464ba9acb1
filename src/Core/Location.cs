using WorldBuilder.Core;

namespace WorldBuilder.Serialization
{
    public class Location
    {
        public string Directory { get; }
        public LocationData LocationData { get; }

        public Location(string directory, string name)
        {
            Directory = directory;
            LocationData = new LocationData
            {
                LocationName = name,
                LocationFile = "Location.json",
                AssetExportListFile = "AssetExportList.json",
                LocationLogicFile = "LocationLogic.json",
                AssetArchiveFile = "Assets.zip"
            };
        }
    }
}
