using System;

namespace WorldBuilder.AssetManagment
{
    [Serializable]
    public class AssetMetaData
    {
        public Guid Id;
        public AssetTypes AssetType;
    }
}
