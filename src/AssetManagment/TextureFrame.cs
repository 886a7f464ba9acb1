using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    public class TextureFrame
    {
        public Texture2D Texture;
        public int TimeStampMS;
    }
}
