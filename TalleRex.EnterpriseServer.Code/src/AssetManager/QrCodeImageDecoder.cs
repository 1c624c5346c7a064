/*
 * Decodes a QR payload from image bytes. It loads a bitmap and applies the EXIF orientation to a
 * copy. It then walks a lazy ladder of candidate bitmaps: the oriented image, downscaled copies,
 * upscaled and sharpened copies for small images, and finally a sharpened original. It returns the
 * first non-empty text. Each candidate first goes through ZXing's BarcodeReader, then a fallback
 * that pairs QRCodeReader with GlobalHistogramBinarizer over normal and inverted luminance. Decode
 * disposes every candidate except the oriented bitmap after its attempt; the oriented bitmap
 * belongs to its using block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ZXing;
using ZXing.Common;
using ZXing.Windows.Compatibility;

namespace TalleRex.EnterpriseServer.Code.AssetManager
{
    /// <summary>
    /// Detects and decodes a 2-D QR code from an arbitrary image (JPEG/PNG/BMP/TIF...).
    /// Backed by ZXing.Net. It tries the original image and several preprocessed
    /// variants, and returns empty when no QR code is present.
    /// </summary>
    public static class QrCodeImageDecoder
    {
        /// <summary>
        /// Example: a 640x480 photo has a long edge of 640, so it also gets the 1200 and 1800
        /// upscaled passes.
        /// </summary>
        private const int SmallImageThreshold = 900;       // longest edge below this needs upscaling
        // ScaleLongEdges are only used when BELOW the source's long edge, so these are
        // downsizing passes (never upscaling) for largish sources.
        private static readonly int[] ScaleLongEdges = { 1600, 1000, 700 };
        /// <summary>
        /// These targets are used only when the long edge is below SmallImageThreshold, and each
        /// one yields the plain scaled bitmap and then its sharpened copy.
        /// </summary>
        private static readonly int[] UpscaleLongEdges = { 1200, 1800 };
        /// <summary>
        /// Orientation values 2 to 8 map to flips or rotations in NormalizeOrientation, while 1, a
        /// missing tag or any other value leaves the pixels as they are.
        /// </summary>
        private const int OrientationPropertyId = 0x0112;  // EXIF Orientation

        /// <summary>Decodes the QR payload from image bytes, or returns empty if none found.</summary>
        public static string Decode(byte[] imageBytes)
        {
            // Null or empty input gives an empty result, but bytes that are not an image make the
            // Bitmap constructor throw, and nothing here catches that.
            if (imageBytes == null || imageBytes.Length == 0) return string.Empty;

            // The stream must stay open while source lives, because GDI+ requires a stream-loaded
            // bitmap to keep its stream open.
            using (var stream = new MemoryStream(imageBytes))
            using (Bitmap source = new Bitmap(stream))
            using (Bitmap oriented = NormalizeOrientation(source))
            {
                // Candidates are built on demand, so once one decodes, the later variants are
                // never created.
                foreach (Bitmap candidate in CandidateBitmaps(oriented))
                {
                    try
                    {
                        string result = TryZxing(candidate);
                        if (!string.IsNullOrEmpty(result)) return result;
                    }
                    finally
                    {
                        // The oriented bitmap is the base that every later candidate is scaled or
                        // sharpened from, so it is disposed only by its using block.
                        if (!ReferenceEquals(candidate, oriented)) candidate.Dispose();
                    }
                }
            }
            return string.Empty;
        }

        // ------------------------------------------------------------------
        // Preprocessing: decode tries the original first and then a ladder of
        // variants lazily (first success wins).
        // ------------------------------------------------------------------
        private static IEnumerable<Bitmap> CandidateBitmaps(Bitmap oriented)
        {
            // The untouched image goes first, so a clean input costs a single decode.
            yield return oriented;

            int longEdge = Math.Max(oriented.Width, oriented.Height);

            // (3) motion blur: tiny codes blur into single modules unless upscaled; big
            // sources get downscaled variants.
            foreach (int targetLong in ScaleLongEdges)
            {
                // Only targets smaller than the source are used: a long edge of 2000 gives 1600,
                // 1000 and 700, while 800 gives only 700.
                if (targetLong >= longEdge) continue;
                Bitmap scaled = ScaleLongEdge(oriented, targetLong);
                if (scaled != null) yield return scaled;
            }

            // For an 800px image the full order is 800, 700, 1200, 1200 sharpened, 1800, 1800
            // sharpened, then the sharpened original.
            if (longEdge < SmallImageThreshold)
            {
                foreach (int targetLong in UpscaleLongEdges)
                {
                    Bitmap scaled = ScaleLongEdge(oriented, targetLong);
                    if (scaled == null) continue;
                    // Sharpening must happen before scaled is yielded, because Decode disposes
                    // scaled right after its attempt.
                    Bitmap sharp = Sharpen(scaled);
                    yield return scaled;
                    if (sharp != null) yield return sharp;
                }
            }

            // (2) out-of-focus: sharpen the oriented original last.
            Bitmap sharpened = Sharpen(oriented);
            // Sharpen returns null when either dimension is under 3 pixels, and then this step is
            // skipped.
            if (sharpened != null) yield return sharpened;
        }

        // ------------------------------------------------------------------
        // ZXing decode (inverted-aware pass, then low-contrast fallback)
        // ------------------------------------------------------------------
        private static string TryZxing(Bitmap bmp)
        {
            // AutoRotate and TryInverted let this first pass handle rotated and light-on-dark
            // codes before the slower fallback runs.
            var reader = new BarcodeReader
            {
                AutoRotate = true,
                Options = new DecodingOptions
                {
                    TryHarder = true,
                    TryInverted = true,   // light-on-dark
                    PureBarcode = false,  // screen photos need the resize/threshold path
                    PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE }
                }
            };
            Result result = reader.Decode(bmp);
            // A null Result means nothing was found, and the null-conditional turns that into the
            // fallback path.
            if (!string.IsNullOrEmpty(result?.Text)) return result.Text;

            // (4) low contrast: GlobalHistogramBinarizer thresholds on average
            // luminance, on the original and the inverted image, each in all four
            // rotations where supported.
            return TryGlobalHistogram(bmp);
        }

        /// <summary>
        /// Returns null rather than empty on failure, which Decode treats the same through
        /// IsNullOrEmpty.
        /// </summary>
        private static string TryGlobalHistogram(Bitmap bmp)
        {
            var reader = new ZXing.QrCode.QRCodeReader();
            var hints = new Dictionary<DecodeHintType, object>
            {
                { DecodeHintType.TRY_HARDER, true },
                { DecodeHintType.POSSIBLE_FORMATS, new List<BarcodeFormat> { BarcodeFormat.QR_CODE } }
            };
            var source = new BitmapLuminanceSource(bmp);
            // That makes up to eight attempts: four rotations of the original luminance, then four
            // of the inverted one.
            foreach (LuminanceSource basis in new LuminanceSource[] { source, source.invert() })
            {
                LuminanceSource current = basis;
                for (int rotate = 0; rotate < 4; rotate++)
                {
                    Result result = reader.decode(new BinaryBitmap(new GlobalHistogramBinarizer(current)), hints);
                    reader.reset();
                    if (!string.IsNullOrEmpty(result?.Text)) return result.Text;
                    // When a source cannot rotate, only its unrotated form is tried before moving
                    // to the next basis.
                    if (!current.RotateSupported) break;
                    current = current.rotateCounterClockwise();
                }
            }
            return null;
        }

        // ------------------------------------------------------------------
        // EXIF orientation + preprocessing (System.Drawing)
        // ------------------------------------------------------------------
        private static Bitmap NormalizeOrientation(Bitmap source)
        {
            // Working on a copy keeps RotateFlip from altering source and lets the returned bitmap
            // be disposed independently of it.
            Bitmap copy = new Bitmap(source); // pixel buffer detached from source
            if (!source.PropertyIdList.Contains(OrientationPropertyId)) return copy;
            // Only the first byte of the tag value is read, and a null item or value falls back to
            // 1 (no transform).
            byte orientation = source.GetPropertyItem(OrientationPropertyId)?.Value?[0] ?? 1;
            switch (orientation)
            {
                case 2: copy.RotateFlip(RotateFlipType.RotateNoneFlipX); break;
                case 3: copy.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                case 4: copy.RotateFlip(RotateFlipType.Rotate180FlipX); break;
                case 5: copy.RotateFlip(RotateFlipType.Rotate90FlipX); break;
                case 6: copy.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                case 7: copy.RotateFlip(RotateFlipType.Rotate270FlipX); break;
                case 8: copy.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
            }
            return copy;
        }

        private static Bitmap ScaleLongEdge(Bitmap source, int targetLongEdge)
        {
            int longEdge = Math.Max(source.Width, source.Height);
            // A zero-sized source would make the factor divide by zero, so it yields no candidate.
            if (longEdge <= 0) return null;
            // Example: 3000x2000 scaled to 1600 gives a factor of 0.5333, so the result is
            // 1600x1067.
            double factor = targetLongEdge / (double)longEdge;
            // Max(1, ...) keeps a very thin image at least one pixel wide or high after rounding.
            int newW = Math.Max(1, (int)Math.Round(source.Width * factor));
            int newH = Math.Max(1, (int)Math.Round(source.Height * factor));
            // Output is 24bpp RGB, the same layout Sharpen locks, so sharpening a scaled bitmap
            // needs no temporary copy.
            var result = new Bitmap(newW, newH, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = global::System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = global::System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawImage(source, 0, 0, newW, newH);
            }
            return result;
        }

        private static Bitmap Sharpen(Bitmap source)
        {
            int width = source.Width, height = source.Height;
            if (width < 3 || height < 3) return null;

            // Sources that are not 24bpp are read through a temporary copy, which the outer
            // finally disposes; 24bpp sources are read directly.
            Bitmap working = source.PixelFormat != PixelFormat.Format24bppRgb
                ? new Bitmap(source) : null;
            try
            {
                Bitmap input = working ?? source;
                // The center weight is 5 and the four neighbors are -1 each, summing to 1, so flat
                // areas stay the same. A center of 100 with neighbors of 80 becomes 500 - 320 =
                // 180.
                int[,] kernel =
                {
                    { 0, -1, 0 },
                    { -1, 5, -1 },
                    { 0, -1, 0 }
                };
                var result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                BitmapData inData = input.LockBits(new Rectangle(0, 0, width, height),
                    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                BitmapData outData = result.LockBits(new Rectangle(0, 0, width, height),
                    ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                try
                {
                    // The stride can exceed width*3 because of row padding, and both bitmaps share
                    // size and format, so one stride serves both buffers.
                    int stride = inData.Stride;
                    int bytes = stride * height;
                    var buffer = new byte[bytes];
                    var output = new byte[bytes];
                    Marshal.Copy(inData.Scan0, buffer, 0, bytes);
                    // Copying the input into output first keeps the one-pixel border unchanged,
                    // since the loops below skip the edge rows and columns.
                    Array.Copy(buffer, output, bytes);

                    for (int y = 1; y < height - 1; y++)
                    {
                        for (int x = 1; x < width - 1; x++)
                        {
                            for (int c = 0; c < 3; c++)
                            {
                                int sum = 0;
                                for (int ky = -1; ky <= 1; ky++)
                                {
                                    for (int kx = -1; kx <= 1; kx++)
                                    {
                                        // Each pixel takes 3 bytes, and c steps through the
                                        // channel bytes in memory order, so every channel is
                                        // filtered on its own.
                                        int offset = (y + ky) * stride + (x + kx) * 3 + c;
                                        sum += buffer[offset] * kernel[ky + 1, kx + 1];
                                    }
                                }
                                int dest = y * stride + x * 3 + c;
                                // The sum is clamped to a byte: 180 stays 180, -40 becomes 0, and
                                // 300 becomes 255.
                                output[dest] = (byte)Math.Min(255, Math.Max(0, sum));
                            }
                        }
                    }
                    Marshal.Copy(output, 0, outData.Scan0, bytes);
                }
                finally
                {
                    // Both locks are released even if the filter throws, so neither bitmap is left
                    // locked.
                    input.UnlockBits(inData);
                    result.UnlockBits(outData);
                }
                return result;
            }
            finally
            {
                // Only the temporary copy is disposed here, because source belongs to the caller.
                working?.Dispose();
            }
        }
    }
}
