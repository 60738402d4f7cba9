// Stand-in for the Antares QR Code plug-in: hands the texture's pixels to ZXing.Net's QR reader.
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Antares.QRCode
{
    public static class QRCodeProcessor
    {
        /// <summary>Decodes a QR code in the texture; null when none is found.</summary>
        public static Result Decode(Texture2D texture)
        {
            int w = texture.width, h = texture.height;
            Color[] pixels = texture.GetPixels();
            if (w <= 0 || h <= 0 || pixels == null || pixels.Length < w * h)
                return null;
            // Unity's row 0 is the bottom row; ZXing reads top-down.
            byte[] grey = new byte[w * h];
            for (int y = 0; y < h; y++)
            {
                int src = (h - 1 - y) * w, dst = y * w;
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[src + x];
                    float l = 0.299f * c.r + 0.587f * c.g + 0.114f * c.b;
                    grey[dst + x] = (byte)(l <= 0f ? 0 : l >= 1f ? 255 : (int)(l * 255f + 0.5f));
                }
            }
            LuminanceSource source = new RGBLuminanceSource(grey, w, h, RGBLuminanceSource.BitmapFormat.Gray8);
            var hints = new Dictionary<DecodeHintType, object> { { DecodeHintType.TRY_HARDER, true } };
            return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)), hints);
        }
    }
}
