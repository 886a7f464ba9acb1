/*
 * Checks AssetImport's importers on data built in memory: text, a video URL, PNG, WebP and
 * Radiance HDR images, skybox cubemaps from an HDR or a cross-shaped PNG, audio and a material
 * JSON file. Png draws a SkiaSharp bitmap pixel by pixel and encodes it, and LocationTests reuses
 * it. Parallel test runs are turned off for the whole assembly because these tests share static
 * engine state, such as the log event, the scene and RenderSettings.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;
using UnityEngine;
using WorldBuilder.AssetManagment;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class AssetImportTests
    {
        private readonly AssetImport m_Importer = new AssetImport();

        /// <summary>
        /// colorAt gets y = 0 for the top row, since SkiaSharp bitmaps are top-down, and the
        /// returned stream starts at position 0.
        /// </summary>
        internal static MemoryStream Png(int width, int height, Func<int, int, SKColor> colorAt)
        {
            using var bitmap = new SKBitmap(width, height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    bitmap.SetPixel(x, y, colorAt(x, y));
            return new MemoryStream(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        }

        [Fact]
        public void ImportsText()
        {
            // The en dash and the ü take several bytes in UTF-8, so a single-byte decoding would
            // fail this check.
            Assert.Equal("Hallo, Welt – ü", m_Importer.ImportText(new MemoryStream(Encoding.UTF8.GetBytes("Hallo, Welt – ü"))));
        }

        [Fact]
        public void ImportsVideoAsItsUrl()
        {
            Assert.Equal("/videos/intro.mp4", m_Importer.ImportVideoFileUrl("/videos/intro.mp4"));
        }

        [Fact]
        public void ImportsPngWithBottomRowFirstAndRefusesUnknownExtension()
        {
            // Row y = 0 is the top of the PNG, and the imported texture keeps row 0 at the bottom,
            // so red must land at y = 1 and blue at y = 0.
            var frames = m_Importer.ImportImage(Png(3, 2, (x, y) => y == 0 ? SKColors.Red : SKColors.Blue), "a.png");

            var frame = Assert.Single(frames);
            Assert.Equal(-1, frame.TimeStampMS);
            Assert.Equal((3, 2), (frame.Texture.width, frame.Texture.height));
            Assert.Equal(new Color(0, 0, 1), frame.Texture.GetPixel(0, 0));
            Assert.Equal(new Color(1, 0, 0), frame.Texture.GetPixel(2, 1));
            // Four zero bytes under an extension the importer does not handle must give null, not
            // an exception.
            Assert.Null(m_Importer.ImportImage(new MemoryStream(new byte[4]), "a.gif"));
        }

        [Fact]
        public void ImportsEveryFrameOfAnimatedWebpWithItsStartTimeAndStillWebpAsOneFrame()
        {
            // 4x4 pixels: red for 100 ms, then blue for 250 ms; the still one is red
            var webp = Convert.FromBase64String("UklGRoQAAABXRUJQVlA4WAoAAAACAAAAAwAAAwAAQU5JTQYAAAD/////AABBTk1GKAAAAAAAAAAAAAMAAAMAAGQAAAJWUDhMDwAAAC8DwAAABxD9j/4HIqL/AQBBTk1GKAAAAAAAAAAAAAMAAAMAAPoAAABWUDhMDwAAAC8DwAAABxDR//4HIqL/AQA=");

            var frames = m_Importer.ImportImage(new MemoryStream(webp), "anim.webp");

            // Each timestamp is the start of its frame: the second frame starts once the first
            // frame's 100 ms are over, and the last frame's 250 ms appear in no timestamp.
            Assert.Equal(new[] { 0, 100 }, frames.Select(f => f.TimeStampMS));
            Assert.Equal(new Color(1, 0, 0), frames[0].Texture.GetPixel(1, 1));
            Assert.Equal(new Color(0, 0, 1), frames[1].Texture.GetPixel(1, 1));
            var still = Convert.FromBase64String("UklGRhwAAABXRUJQVlA4TA8AAAAvA8AAAAcQ/Y/+ByKi/wEA");
            Assert.Equal(-1, Assert.Single(m_Importer.ImportImage(new MemoryStream(still), "still.webp")).TimeStampMS);
        }

        [Fact]
        public void ImportsHdrAsFloatTextureAndAsSkybox()
        {
            // 4x2 flat RGBE pixels of (2, 1, 0.5)
            var header = Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y 2 +X 4\n");
            // With a width below 8 the decoder reads the pixels flat, not as run-length scanlines.
            // Each pixel scales its first three bytes by 2 to the power of its fourth byte minus
            // 136, so 128, 64 and 32 with 130 give 2, 1 and 0.5.
            var hdr = header.Concat(Enumerable.Repeat(new byte[] { 128, 64, 32, 130 }, 8).SelectMany(b => b)).ToArray();

            var texture = Assert.Single(m_Importer.ImportImage(new MemoryStream(hdr), "sky.hdr")).Texture;
            var skybox = m_Importer.ImportCubemapMaterial(new MemoryStream(hdr), "sky.hdr");

            Assert.Equal(TextureFormat.RGBAFloat, texture.format);
            Assert.Equal(new Color(2, 1, 0.5f), texture.GetPixel(3, 1));
            Assert.Equal("Skybox/Cubemap", skybox.shader.name);
            Assert.Equal(1, ((Cubemap)skybox.GetTexture("_Tex")).width);
        }

        [Fact]
        public void ImportsCrossImageAsSkyboxWithEachFaceInPlace()
        {
            // a 4x3 cross of 2x2 faces; rows from the top: +Y; -X, +Z, +X, -Z; -Y
            var faces = new[] { (2, 1), (0, 1), (1, 0), (1, 2), (1, 1), (3, 1) };
            SKColor ColorOf(int face) => new SKColor((byte)(40 * face), 200, 0);
            // Pixel (x, y) lies in cell (x / 2, y / 2). Cells off the cross get IndexOf -1 and so
            // red 0, while face k gets red 40 × (k + 1), from 40 up to 240.
            var cross = Png(8, 6, (x, y) => ColorOf(Array.IndexOf(faces, (x / 2, y / 2)) + 1));

            var cubemap = (Cubemap)m_Importer.ImportCubemapMaterial(cross, "cross.png").GetTexture("_Tex");

            Assert.Equal(2, cubemap.width);
            for (int face = 0; face < 6; face++)
                Assert.All(cubemap.GetPixels((CubemapFace)face), c => Assert.Equal(40 * (face + 1) / 255f, c.r, 3));
        }

        [Fact]
        public void ImportsWavAsClipAndLogsUnknownAudio()
        {
            AudioClip clip = null;
            int calls = 0, errors = 0;
            LogCallback onLog = (message, stack, type) => errors += type == LogType.Error ? 1 : 0;
            Application.logMessageReceived += onLog;
            try
            {
                // The upper-case extension must still be taken as WAV, and the clip must hold
                // exactly the input bytes.
                Run(m_Importer.ImportAudioFromMemoryStream(new MemoryStream(new byte[] { 82, 73, 70, 70 }), c => clip = c, "beep.WAV"));
                // An unhandled extension is expected to call the callback once and to log the one
                // error counted over both imports.
                Run(m_Importer.ImportAudioFromMemoryStream(new MemoryStream(new byte[4]), c => calls++, "beep.flac"));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }

            Assert.Equal(new byte[] { 82, 73, 70, 70 }, clip.bytes);
            Assert.Equal((1, 1), (calls, errors));
        }

        /// <summary>
        /// Only the routine itself is stepped; anything it yields, such as a nested enumerator, is
        /// not run.
        /// </summary>
        private static void Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
            }
        }

        [Fact]
        public void ImportsMaterialFile()
        {
            var json = "\uFEFF{\"name\": \"Red\", \"Material\": {\"Shader\": \"Universal Render Pipeline/Lit\", " +
                       "\"Colors\": {\"_BaseColor\": {\"r\": 1, \"g\": 0, \"b\": 0, \"a\": 1}}, \"Floats\": {\"_Smoothness\": 0.5}}}";

            var material = m_Importer.ImportMaterial(new MemoryStream(Encoding.UTF8.GetBytes(json)), "red.json");

            Assert.Equal("Red", material.name);
            Assert.Equal("Universal Render Pipeline/Lit", material.Material.shader.name);
            Assert.Equal(new Color(1, 0, 0), material.Material.GetColor("_BaseColor"));
            Assert.Equal(0.5f, material.Material.GetFloat("_Smoothness"));
        }
    }
}
