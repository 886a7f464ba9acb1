/*
 * Serializable wrapper that holds a list of asset metadata entries.
 */
using System.Collections.Generic;
using WorldBuilder.AssetManagment;
using UnityEngine;

namespace WorldBuilder.Core
{
    [System.Serializable]
    public class AssetList
    {
        public List<AssetMetaData> m_Assets;
    }
}
