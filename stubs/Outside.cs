// Replacements for outside code: Superla.RadianceHDR's loader (decoding handed to StbImageSharp) and Unity.Mathematics' float3.
using StbImageSharp;
using UnityEngine;

namespace Superla.RadianceHDR
{
    public class RadianceHDRTexture
    {
        public Texture2D texture;

        public RadianceHDRTexture(byte[] data)
        {
            var image = ImageResultFloat.FromMemory(data, ColorComponents.RedGreenBlue);
            texture = new Texture2D(image.Width, image.Height, TextureFormat.RGBAFloat, false);
            texture.SetTopDownPixels(image.Width, image.Height, 3, i => image.Data[i]);
        }
    }
}

namespace Unity.Mathematics
{
    /// <summary>
    /// Only fields and a constructor here, while Unity.Mathematics' float3 also has arithmetic
    /// operators and conversions.
    /// </summary>
    public struct float3
    {
        public float x, y, z;

        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
