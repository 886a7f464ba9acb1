using UnityEngine;

namespace WorldBuilderModelImport
{
    public class Material
    {
        public Vector4 AlbedoColor = new Vector4(1, 1, 1, 1);
        public float Smoothness;
        public float Metalness;
        public float NormalFactor = 1;
        public string AlbedoTexturePath;
        public string MetallicTexturePath;
        public string NormalTexturePath;
        public string HeightTexturePath;
        public string OcclusionTexturePath;
        public string EmissionTexturePath;
    }
}
