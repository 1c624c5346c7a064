/*
 * Uploads files through AddFile and keeps their ids as comma-separated lists in two hidden fields,
 * one for files and one for thumbnails. A postback whose __EVENTTARGET is "ImageUpload" saves the
 * posted files, plus a JPEG thumbnail of at most 48 by 48 when SaveThumbnailPhoto is set. Setting
 * FileIds rebinds the preview repeater. The repeater's "Remove" command drops an id and the
 * thumbnail id at the same position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.UserControls
{
    public class ImageUpload : UserControl
    {
        /// <summary>
        /// Images above this in either dimension are cropped and scaled to exactly 48x48; smaller
        /// ones keep their size.
        /// </summary>
        private const int MAX_THUMBNAILPHOTO_SIZE = 48;
        protected Repeater repeater;
        protected HiddenField fileId;
        protected HiddenField thumbnailFileId;
        protected System.Web.UI.WebControls.FileUpload uploadImage;

        public bool UseStyle { get; set; }
        public Unit Width { get; set; }
        public Unit Height { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Other postbacks leave the stored ids untouched.
            if (IsPostBack && Request["__EVENTTARGET"] == "ImageUpload")
            {
                OnFileUploaded();
            }
        }

        public bool AllowMultiple
        {
            get { return uploadImage.AllowMultiple; }
            set { uploadImage.AllowMultiple = value; }
        }

        public int? FileId
        {
            get { return FileIds != null && FileIds.Length != 0 ? FileIds.First() : default(int?); }
            set { FileIds = value == null ? null : new[] {value.Value}; }
        }

        public int[] FileIds
        {
            // "12,15" parses to [12, 15]; an empty field gives null, not an empty array.
            get { return string.IsNullOrEmpty(fileId.Value) ? null : fileId.Value.Split(',').Select(o => int.Parse(o)).ToArray(); }
            set
            {
                // Null and empty arrays both clear the field to "".
                fileId.Value = ((value ?? new int[0])).Length == 0 ? "" : string.Join(",", value);
                // Each id's name is fetched. Non-image files are kept only when DefaultImageUrl is
                // set, and show that image instead of the download handler.
                var info = (from o in (value ?? new int[0])
                    select new {Id = o, Name = ES.Services.Ecommerce.GetFileName(o)}
                    into o
                    select new {o.Id, o.Name, IsImage = BrilalinFileInfo.IsImageFileName(o.Name)}
                    into o
                    where o.IsImage || !String.IsNullOrEmpty(DefaultImageUrl)
                    select new
                    {
                        o.Id,
                        o.Name,
                        Url = o.IsImage ? string.Format("/Handlers/DownloadHandler.ashx?fileId={0}", o.Id) : DefaultImageUrl,
                    }).ToArray();
                // With nothing to show, a placeholder with Id -1 still shows the default image.
                if (info.Length == 0 && !String.IsNullOrEmpty(DefaultImageUrl))
                {
                    info = new[] {new {Id = -1, Name = "", Url = DefaultImageUrl}};
                }
                // Width and Height are copied into every row so the item template can bind them.
                repeater.DataSource = info
                    .Select(o => new
                    {
                        o.Name,
                        o.Url,
                        o.Id,
                        Width,
                        Height
                    })
                    .ToArray();
                repeater.DataBind();
            }
        }

        public bool ReadOnly
        {
            get { return !uploadImage.Visible; }
            set { uploadImage.Visible = !value; }
        }

        public string DefaultImageUrl { get; set; }

        public bool SaveThumbnailPhoto { get; set; }

        public int? ThumbnailFileId
        {
            get { return ThumbnailFileIds != null && ThumbnailFileIds.Length != 0 ? ThumbnailFileIds.First() : default(int?); }
            set { ThumbnailFileIds = value == null ? null : new[] {value.Value}; }
        }

        public int[] ThumbnailFileIds
        {
            get { return string.IsNullOrEmpty(thumbnailFileId.Value) ? null : thumbnailFileId.Value.Split(',').Select(o => int.Parse(o)).ToArray(); }
            set { thumbnailFileId.Value = (value ?? new int[0]).Length == 0 ? "" : string.Join(",", value); }
        }

        /// <summary>
        /// Without AllowMultiple only the first posted file is uploaded and it replaces the list.
        /// With it, new ids are unioned after the existing ones, so [3] plus uploads 5 and 6 gives
        /// [3, 5, 6]. Thumbnail ids are built the same way, and Remove relies on both lists sharing
        /// positions.
        /// </summary>
        private void OnFileUploaded()
        {
            if (uploadImage.HasFile)
            {
                var ids = new List<KeyValuePair<int, int?>>();
                foreach (var postedFile in uploadImage.PostedFiles)
                {
                    ids.Add(UploadFile(postedFile.InputStream, postedFile.FileName));
                    if (!AllowMultiple)
                        break;
                }

                FileIds = AllowMultiple ? (FileIds ?? new int[] {}).Union(ids.Select(o => o.Key)).ToArray() : ids.Select(o => o.Key).ToArray();

                if (SaveThumbnailPhoto)
                {
                    ThumbnailFileIds = AllowMultiple ? (ThumbnailFileIds ?? new int[] { }).Union(ids.Select(o => o.Value.Value)).ToArray() : ids.Select(o => o.Value.Value).ToArray();
                }
            }
        }

        /// <summary>
        /// Copies the stream to memory in 16 KB chunks and stores it as base64. Returns the file id
        /// and, when SaveThumbnailPhoto is set, the thumbnail id; otherwise null.
        /// </summary>
        private KeyValuePair<int, int?> UploadFile(Stream input, string filename)
        {
            var buffer = new byte[16384];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                var fileId = ES.Services.Ecommerce.AddFile(new TalleRex.EnterpriseServer.BrilalinFileInfo
                {
                    Name = filename,
                    Base64 = Convert.ToBase64String(ms.ToArray())
                });

                int? thumbnailFileId2 = null;
                if (SaveThumbnailPhoto)
                {
                    // Writing left the position at the end, so it is rewound before Bitmap reads
                    // the bytes.
                    ms.Position = 0;
                    Bitmap image = new Bitmap(ms);
                    if (image.Width > MAX_THUMBNAILPHOTO_SIZE || image.Height > MAX_THUMBNAILPHOTO_SIZE)
                    {
                        image = ResizeBitmap(image, new Size(MAX_THUMBNAILPHOTO_SIZE, MAX_THUMBNAILPHOTO_SIZE));
                    }
                    using (var thumbnailMs = new MemoryStream())
                    {
                        image.Save(thumbnailMs, ImageFormat.Jpeg);
                        thumbnailFileId2 = ES.Services.Ecommerce.AddFile(new TalleRex.EnterpriseServer.BrilalinFileInfo
                        {
                            Name = filename,
                            Base64 = Convert.ToBase64String(thumbnailMs.ToArray())
                        });
                    }
                }
                
                return new KeyValuePair<int, int?>(fileId, thumbnailFileId2);
            }
        }

        /// <summary>
        /// Centre-crops the source to the target's aspect ratio, then scales it. For 200x100 to
        /// 48x48, wRatio is 4.17 and hRatio 2.08, so trimW is 200 - 100 = 100. That keeps x
        /// 50..150, a 100x100 square scaled to 48x48. Any exception returns null.
        /// </summary>
        static Bitmap ResizeBitmap(Bitmap srcBitmap, Size newSize)
        {
            try
            {
                Bitmap newImage = new Bitmap(newSize.Width, newSize.Height, PixelFormat.Format32bppPArgb);
                Rectangle SrcR = new Rectangle(0, 0, srcBitmap.Width, srcBitmap.Height);
                Rectangle DestR = new Rectangle(0, 0, newImage.Width, newImage.Height);

                var wRatio = Convert.ToSingle(srcBitmap.Width) / Convert.ToSingle(newImage.Width);
                var hRatio = Convert.ToSingle(srcBitmap.Height) / Convert.ToSingle(newImage.Height);

                if (hRatio > wRatio)
                {
                    var trimH = srcBitmap.Height - Convert.ToInt32(wRatio * newImage.Height);
                    SrcR.Y = trimH / 2;
                    SrcR.Height = srcBitmap.Height - trimH;
                }
                else if (hRatio < wRatio)
                {
                    var trimW = srcBitmap.Width - Convert.ToInt32(hRatio * newImage.Width);
                    SrcR.X = trimW / 2;
                    SrcR.Width = srcBitmap.Width - trimW;
                }

                using (Graphics graphics = Graphics.FromImage(newImage))
                {
                    using (ImageAttributes wrapMode = new ImageAttributes())
                    {
                        // Mirrored tiling stops edge pixels from blending with transparent black
                        // during bicubic sampling.
                        wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = PixelOffsetMode.Half;
                        graphics.CompositingMode = CompositingMode.SourceCopy;
                        graphics.DrawImage(srcBitmap, DestR, SrcR.X, SrcR.Y, SrcR.Width, SrcR.Height, GraphicsUnit.Pixel, wrapMode);
                    }
                }
                return newImage;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// CommandArgument is a file id and its first position is removed from both lists. The
        /// placeholder id -1 is never found, so nothing changes.
        /// </summary>
        protected void repeater_OnItemCommand(object source, RepeaterCommandEventArgs e)
        {
            if (e.CommandName == "Remove")
            {
                var index = Array.IndexOf(FileIds, int.Parse(e.CommandArgument.ToString()));
                if (index >= 0)
                {
                    FileIds = FileIds.Where((el, i) => i != index).ToArray();
                    if (SaveThumbnailPhoto)
                        ThumbnailFileIds = ThumbnailFileIds.Where((el, i) => i != index).ToArray();
                }
            }
        }
    }
}
