// Stands in for the package ZXing.Windows.Compatibility, which no registry serves: the two members
// TalleRex.EnterpriseServer.Code's QrCodeImageDecoder uses, BarcodeReader and BitmapLuminanceSource, over the ZXing.Net core.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing.Common;

namespace ZXing.Windows.Compatibility
{
    /// <summary>The luminance of a bitmap's pixels, read as 32-bit BGRA.</summary>
    public class BitmapLuminanceSource : RGBLuminanceSource
    {
        public BitmapLuminanceSource(Bitmap bitmap)
            : base(Pixels(bitmap), bitmap.Width, bitmap.Height, BitmapFormat.BGRA32)
        {
        }

        protected BitmapLuminanceSource(byte[] luminances, int width, int height)
            : base(luminances, width, height, BitmapFormat.Gray8)
        {
        }

        private static byte[] Pixels(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var rowBytes = bitmap.Width * 4;
                var pixels = new byte[rowBytes * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                    Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), pixels, y * rowBytes, rowBytes);
                return pixels;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
            => new BitmapLuminanceSource(newLuminances, width, height);
    }

    /// <summary>A barcode reader that takes System.Drawing bitmaps.</summary>
    public class BarcodeReader : BarcodeReader<Bitmap>
    {
        public BarcodeReader()
            : base(null, bitmap => new BitmapLuminanceSource(bitmap), source => new HybridBinarizer(source))
        {
        }
    }
}
