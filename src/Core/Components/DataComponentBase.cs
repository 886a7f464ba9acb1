using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.Plugins.Serialization;

namespace WorldBuilder.Core.Components
{
    // A component whose [JsonProperty] members are saved with the location.
    public class DataComponentBase : MonoBehaviour
    {
        protected static bool s_LoadShallowAssets;
        protected static Dictionary<string, ShallowAsset> s_ShallowAssets;

        public static void SetLoadShallowAssets(bool loadShallowAssets)
        {
            s_LoadShallowAssets = loadShallowAssets;
        }

        public static void SetShallowAssets(Dictionary<string, ShallowAsset> shallowAssets)
        {
            s_ShallowAssets = shallowAssets;
        }

        // The ids of the assets that this component uses.
        public virtual List<string> GetAssetReferences()
        {
            return null;
        }

        public virtual void BeforeSerialization()
        {
        }

        public virtual void AfterDeserialization()
        {
        }
    }
}
