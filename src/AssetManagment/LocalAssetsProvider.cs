using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    // Provides one asset per asset package (*.zip) in a folder of the local asset library.
    public class LocalAssetsProvider : PluginBase, IAssetProvider
    {
        private readonly string m_Directory;

        public LocalAssetsProvider(string directory)
        {
            m_Directory = directory;
        }

        public List<Asset> GetAssets()
        {
            var assets = new List<Asset>();
            foreach (var path in Directory.GetFiles(m_Directory, "*.zip"))
            {
                using (var zipArchive = ZipFile.OpenRead(path))
                using (var reader = new StreamReader(zipArchive.GetEntry(Asset.META_DATA_FILE_NAME).Open()))
                {
                    var metaData = JsonConvert.DeserializeObject<AssetMetaData>(reader.ReadToEnd());
                    assets.Add(new Asset(metaData, path, this));
                }
            }

            return assets;
        }
    }
}
