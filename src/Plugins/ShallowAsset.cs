/*
 * An asset's Guid, file name and type, paired with an untyped object reference.
 */
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Plugins.Serialization
{
    public class ShallowAsset
    {
        public string Guid;
        public string AssetFilename;
        public AssetTypes AssetType;
        public object Object;
    }
}
