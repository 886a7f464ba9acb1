using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daltavio.Processes;
using WorldBuilder.Core;

namespace WorldBuilder.AssetManagment
{
    // Imports the content file of an asset package (the entry that is not MetaData.json) by the asset's type.
    public class LoadAssetFromMemoryStreamProcess : Process
    {
        private readonly Dictionary<string, MemoryStream> m_Files;
        private readonly AssetTypes m_AssetType;
        private readonly string m_VideoExtractionDirectory;
        private readonly bool m_DisposeStreams;

        public object LoadedObject { get; private set; }

        public LoadAssetFromMemoryStreamProcess(Dictionary<string, MemoryStream> files, AssetTypes assetType,
            DeserializationReferenceProvider referenceProvider, string assetFilename, string videoExtractionDirectory,
            bool disposeStreams) : base("Load asset: " + assetFilename)
        {
            m_Files = files;
            m_AssetType = assetType;
            m_VideoExtractionDirectory = videoExtractionDirectory;
            m_DisposeStreams = disposeStreams;
        }

        protected override IEnumerator ProcessFunc()
        {
            IAssetImporter importer = new AssetImport();
            var file = m_Files.First(entry => entry.Key != Asset.META_DATA_FILE_NAME);

            switch (m_AssetType)
            {
                case AssetTypes.Object:
                    LoadedObject = importer.ImportModel(file.Value, file.Key);
                    break;
                case AssetTypes.Image:
                    LoadedObject = importer.ImportImage(file.Value, file.Key);
                    break;
                case AssetTypes.Audio:
                    yield return importer.ImportAudioFromMemoryStream(file.Value, clip => LoadedObject = clip, file.Key);
                    break;
                case AssetTypes.Video:
                    var videoPath = Path.Combine(m_VideoExtractionDirectory, file.Key);
                    File.WriteAllBytes(videoPath, file.Value.ToArray());
                    LoadedObject = importer.ImportVideoFileUrl(videoPath);
                    break;
                case AssetTypes.Text:
                    LoadedObject = importer.ImportText(file.Value);
                    break;
                case AssetTypes.Skybox:
                    LoadedObject = importer.ImportCubemapMaterial(file.Value, file.Key);
                    break;
                case AssetTypes.Material:
                    LoadedObject = importer.ImportMaterial(file.Value, file.Key);
                    break;
            }

            if (m_DisposeStreams)
            {
                foreach (var stream in m_Files.Values)
                {
                    stream.Dispose();
                }
            }
        }
    }
}
