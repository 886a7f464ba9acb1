using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using WorldBuilder.Core;

namespace WorldBuilder.AssetManagment
{
    public class Asset
    {
        public const string META_DATA_FILE_NAME = "MetaData.json";

        private static GameObject s_HiddenParent;
        private LoadAssetFromMemoryStreamProcess m_LoadProcess;
        private object m_Object;
        private bool m_IsLoaded;

        public Asset(AssetMetaData metaData, string localAssetPath, IAssetProvider provider)
        {
            MetaData = metaData;
            LocalAssetPath = localAssetPath;
            Provider = provider;
        }

        public AssetMetaData MetaData { get; }
        public string LocalAssetPath { get; }
        public IAssetProvider Provider { get; }

        public bool IsLoaded
        {
            get
            {
                if (!m_IsLoaded && m_LoadProcess != null && m_LoadProcess.IsFinished())
                {
                    m_Object = m_LoadProcess.LoadedObject;
                    if (m_Object is GameObject gameObject)
                    {
                        // keep the loaded object out of the scene under a hidden parent
                        if (s_HiddenParent == null)
                        {
                            s_HiddenParent = new GameObject("Loaded Assets");
                            s_HiddenParent.SetActive(false);
                        }
                        gameObject.transform.SetParent(s_HiddenParent.transform);
                    }
                    m_IsLoaded = true;
                }

                return m_IsLoaded;
            }
        }

        public void Load()
        {
            Dictionary<string, MemoryStream> files;
            using (var zipArchive = ZipFile.OpenRead(LocalAssetPath))
            {
                files = zipArchive.Entries.ToDictionary(entry => entry.Name, entry =>
                {
                    var memoryStream = new MemoryStream();
                    using (var stream = entry.Open()) stream.CopyTo(memoryStream);
                    memoryStream.Position = 0;
                    return memoryStream;
                });
            }

            m_LoadProcess = new LoadAssetFromMemoryStreamProcess(files, MetaData.AssetType,
                Object.FindObjectOfType<DeserializationReferenceProvider>(), Path.GetFileName(LocalAssetPath),
                Application.temporaryCachePath, true);
            m_LoadProcess.Start();
        }

        public object GetObject()
        {
            return m_Object;
        }
    }
}
