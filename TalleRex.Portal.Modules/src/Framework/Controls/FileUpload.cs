using System;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The attachment box of the billing forms (payments, adjustments, transactions): a file chosen in it is
    /// stored with the enterprise server (esEcommerce/AddFile) on the postback that sends them, and FileIds holds
    /// the ids of every file stored so far, kept across postbacks; the form hands them on with its record. The
    /// files' side of ImageUpload, without its pictures.
    /// </summary>
    public class FileUpload : UserControl
    {
        private readonly HiddenField fileIds = new HiddenField { ID = "fileIds" };
        private readonly System.Web.UI.WebControls.FileUpload upload = new System.Web.UI.WebControls.FileUpload { ID = "upload" };

        public int[] FileIds
        {
            get { return string.IsNullOrEmpty(fileIds.Value) ? null : fileIds.Value.Split(',').Select(int.Parse).ToArray(); }
            set { fileIds.Value = value == null || value.Length == 0 ? "" : string.Join(",", value); }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(fileIds);
            Controls.Add(upload);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack || !upload.HasFile) return;
            var id = Store(upload.PostedFile.InputStream, upload.PostedFile.FileName);
            FileIds = (FileIds ?? new int[0]).Union(new[] { id }).ToArray();
        }

        private static int Store(Stream input, string fileName)
        {
            using (var data = new MemoryStream())
            {
                input.CopyTo(data);
                return ES.Services.Ecommerce.AddFile(new BrilalinFileInfo
                {
                    Name = Path.GetFileName(fileName),
                    Base64 = Convert.ToBase64String(data.ToArray())
                });
            }
        }
    }
}
