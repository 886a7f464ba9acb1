using System;
using System.Collections.Generic;

namespace WorldBuilder.AssetManagment
{
    public class AssetDatabase
    {
        private readonly Dictionary<Guid, Asset> m_Assets = new Dictionary<Guid, Asset>();

        public static AssetDatabase Instance { get; } = new AssetDatabase();

        public void AddProvider(IAssetProvider provider)
        {
            foreach (var asset in provider.GetAssets())
            {
                m_Assets[asset.MetaData.Id] = asset;
            }
        }

        public Asset Search(Guid id)
        {
            return m_Assets.TryGetValue(id, out var asset) ? asset : null;
        }
    }
}
