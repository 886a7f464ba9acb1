using System.Collections;
using Daltavio.Processes;
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    public class LoadBuiltInAssetProcess : Process
    {
        private readonly AssetMetaData m_MetaData;

        public object LoadedObject { get; private set; }

        public LoadBuiltInAssetProcess(AssetMetaData metaData) : base("Load built-in asset: " + metaData.Id)
        {
            m_MetaData = metaData;
        }

        protected override IEnumerator ProcessFunc()
        {
            LoadedObject = Resources.Load("BuiltInAssets/" + m_MetaData.Id);
            yield break;
        }
    }
}
