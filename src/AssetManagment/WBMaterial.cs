using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    public class WBMaterial : ScriptableObject
    {
        public Material Material;
    }
}
