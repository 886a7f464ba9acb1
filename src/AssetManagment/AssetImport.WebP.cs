using System;
using System.Collections.Generic;

namespace WorldBuilder.AssetManagment
{
    public partial class AssetImport
    {
        private static List<TextureFrame> LoadWEBPFromBytes(byte[] bytes)
        {
            throw new NotImplementedException("Image, audio, skybox and material import work");
        }
    }
}
