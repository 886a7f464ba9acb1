using System.Collections.Generic;

namespace WorldBuilder.AssetManagment
{
    public interface IAssetProvider
    {
        List<Asset> GetAssets();
    }
}
