using System;
using System.Collections.Generic;
using SkiaSharp;
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    public partial class AssetImport
    {
        // One frame per animation frame, stamped with its start in ms; a still image gives one frame stamped -1.
        private static List<TextureFrame> LoadWEBPFromBytes(byte[] bytes)
        {
            var textureList = new List<TextureFrame>();
            var bitmaps = new List<SKBitmap>();

            using (var codec = SKCodec.Create(SKData.CreateCopy(bytes)))
            {
                var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
                var frameInfos = codec.FrameInfo;
                int timeStampMS = 0;

                for (int i = 0; i < Math.Max(codec.FrameCount, 1); i++)
                {
                    int requiredFrame = i < frameInfos.Length ? frameInfos[i].RequiredFrame : -1;
                    var bitmap = requiredFrame >= 0 ? bitmaps[requiredFrame].Copy() : new SKBitmap(info);
                    if (requiredFrame < 0)
                        bitmap.Erase(SKColors.Transparent);
                    codec.GetPixels(info, bitmap.GetPixels(), new SKCodecOptions(i, requiredFrame));
                    bitmaps.Add(bitmap);

                    // Unity keeps the bottom row first
                    var pixels = new Color[info.Width * info.Height];
                    for (int y = 0; y < info.Height; y++)
                    {
                        for (int x = 0; x < info.Width; x++)
                        {
                            var color = bitmap.GetPixel(x, info.Height - 1 - y);
                            pixels[y * info.Width + x] = new Color(color.Red / 255f, color.Green / 255f, color.Blue / 255f, color.Alpha / 255f);
                        }
                    }
                    var texture = new Texture2D(info.Width, info.Height);
                    texture.SetPixels(pixels);
                    texture.Apply();
                    textureList.Add(new TextureFrame { Texture = texture, TimeStampMS = codec.FrameCount > 1 ? timeStampMS : -1 });

                    if (i < frameInfos.Length)
                        timeStampMS += frameInfos[i].Duration;
                }
            }

            bitmaps.ForEach(bitmap => bitmap.Dispose());
            return textureList;
        }
    }
}
