/*
 * Turns an uploaded image into a Base64 string of JPEG bytes, shrinking large uploads to fit
 * within 1600 by 900 first.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;

namespace TalleRex.WebPortal.Code
{
	public class ImageHandler
	{
		public string PostedFileToBase64(HttpPostedFile file)
		{
			// The size check below uses the upload's byte length, not its pixel size.
			var image = Image.FromStream(file.InputStream);

			if (file.InputStream.Length > 2030000)
				image = ScaleImage(image);

			// The output is always JPEG, whatever the upload's format.
			var stream = ToStream(image, ImageFormat.Jpeg);

			return StreamToBase64(stream);
		}

		public string StreamToBase64(Stream stream)
		{
			string base64String = string.Empty;
			if (stream != null)
			{
				byte[] bytes;
				using (var memoryStream = new MemoryStream())
				{
					stream.CopyTo(memoryStream);
					bytes = memoryStream.ToArray();
				}

				if (bytes.Length > 0)
					base64String = System.Convert.ToBase64String(bytes);
			}

			return base64String;
		}

		public Image ScaleImage(Image image)
		{
			// The smaller ratio wins so that both sides fit: 3200x1200 gives 0.5 and 0.75, so 0.5
			// is used and the result is 1600x600.
			double ratioX = (double)1600 / image.Width;
			double ratioY = (double)900 / image.Height;
			double ratio = ratioX < ratioY ? ratioX : ratioY;
			int newWidth = (int)(image.Width * ratio);
			int newHeight = (int)(image.Height * ratio);

			Bitmap newImage = new Bitmap(newWidth, newHeight);
			using (Graphics g = Graphics.FromImage(newImage))
			{
				g.DrawImage(image, 0, 0, newWidth, newHeight);
			}
			// The input image is disposed, so callers must use only the returned bitmap.
			image.Dispose();
			return newImage;
		}

		public Stream ToStream(Image image, ImageFormat format)
		{
			var stream = new MemoryStream();
			image.Save(stream, format);
			// The rewind is needed because without it StreamToBase64's CopyTo would start at the
			// end and return an empty string.
			stream.Position = 0;
			return stream;
		}

		public bool CheckImageIsInSize(Bitmap img)
		{
			// True above 65536 pixels: 300x300 is 90000 and gives true, while 256x256 is exactly
			// 65536 and gives false.
			return img.Height * img.Width > 65536;
		}
	}
}
