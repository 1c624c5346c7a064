using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The photo box of the self sign-up form: unlike ImageUpload it stores nothing itself. The picture chosen in it
    /// is read on the postback that sends the form, as base64 with its MIME type, with a thumbnail of at most 48x48
    /// (JPEG), which the enterprise server stores with the new account (UserController: PhotoImageBase64,
    /// ThumbnailPhotoBase64). DefaultImageUrl is shown until a picture is sent.
    /// </summary>
    public class ImageUploadSimple : UserControl
    {
        private const int MAX_THUMBNAILPHOTO_SIZE = 48;
        private readonly System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image { ID = "imgPhoto" };
        private readonly System.Web.UI.WebControls.FileUpload upload = new System.Web.UI.WebControls.FileUpload { ID = "uploadImage" };
        private byte[] photo;
        private byte[] thumbnail;

        public string DefaultImageUrl
        {
            get { return image.ImageUrl; }
            set { image.ImageUrl = value; }
        }

        public string PhotoImageBase64 => Read() ? Convert.ToBase64String(photo) : null;

        public string PhotoImageMimeType => Read() ? upload.PostedFile.ContentType : null;

        public string ThumbnailPhotoBase64 => Read() ? Convert.ToBase64String(thumbnail) : null;

        public string ThumbnailPhotoMimeType => Read() ? "image/jpeg" : null;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(image);
            Controls.Add(upload);
        }

        /// <summary>Reads the posted picture once; false when none was sent.</summary>
        private bool Read()
        {
            if (photo != null) return true;
            if (!upload.HasFile) return false;
            using (var data = new MemoryStream())
            {
                upload.PostedFile.InputStream.CopyTo(data);
                photo = data.ToArray();
                data.Position = 0;
                using (var source = new Bitmap(data))
                {
                    var scale = Math.Min(1.0, (double)MAX_THUMBNAILPHOTO_SIZE / Math.Max(source.Width, source.Height));
                    using (var small = new Bitmap(source, new Size(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale)))))
                    using (var jpeg = new MemoryStream())
                    {
                        small.Save(jpeg, ImageFormat.Jpeg);
                        thumbnail = jpeg.ToArray();
                    }
                }
            }
            return true;
        }
    }
}
