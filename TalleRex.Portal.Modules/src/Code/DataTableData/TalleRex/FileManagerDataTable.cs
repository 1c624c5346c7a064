/*
 * Lists the entries of a folder as table rows and supplies the links and checks those rows use.
 * GetFiles joins LitPathValue and PathValue into a backslash path and gets the entries from
 * FilesHelper. Each entry becomes a row with a selection checkbox, a name cell holding an icon and
 * commands, a size and a change time. IsEditable reads the file manager settings from the
 * enterprise server on each call and stores the editable extensions in a static field that all
 * instances share. GetDownloadLink uses GetFullRelativePath to build a download URL from the
 * decoded filter path.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers;
using TalleRex.Providers.OS;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using ES = TalleRex.WebPortal.ES;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class FileManagerDataTable : PageControlDataTable
    {
        private readonly FilesHelper _helper;
        /// <summary>
        /// Comma-separated extensions, each with its leading dot; IsEditable overwrites this
        /// whenever the settings hold a non-empty EditableExtensions value.
        /// </summary>
        public static string ALLOWED_EDIT_EXTENSIONS = ".txt,.htm,.html,.cfc,.cfml,.cfm,.php,.pl,.sql,.cs,.vb,.ascx,.aspx,.inc,.asp,.config,.xml,.xsl,.xslt,.xsd,.master,.htaccess,.htpasswd,.cshtml,.vbhtml,.ini,.config";

        public FileManagerDataTable()
        {
            _helper = new FilesHelper();
        }

        public PageDataTableModel GetFiles(FileManagerFilter filter)
        {
            // With no LitPathValue the path starts at the root "\"; for example, LitPathValue
            // "\site" with PathValue "www" gives "\site\www", and an empty LitPathValue with
            // PathValue "www" gives "\\www".
            string path = !string.IsNullOrEmpty(filter.LitPathValue) ? filter.LitPathValue : "\\";

            if (!string.IsNullOrEmpty(filter.PathValue))
            {
                path = path + "\\" + filter.PathValue;
            }

            var data = _helper.GetFiles(path);
            // A null result counts as zero items and gives an empty table.
            var count = data != null ? data.Length : 0;

            var rows = new List<PageDataTableRowModel>();

            if (data != null)
            {
                // Every entry becomes a row and nothing is paged here; Page is only echoed back to
                // the caller.
                foreach (var row in data)
                {
                    rows.Add(Map(row, filter));
                }                
            }

            // build the response
            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                // total items
                TotalItems = count,

                // current page
                Page = filter.Page,

            }, rows);
        }

        private PageDataTableRowModel Map(SystemFile model, FileManagerFilter filter)
        {
            var res = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };

            PageDataTableCellModel checkbox = new DataTableHelper()
                .AddInput("selected", model.Name, x =>
                    x.WithInputType("checkbox").WithCssClass("text-center")
                ).Build();

            res.Cells.Add(checkbox);

            var nameField = new DataTableHelper()
                .AddImage(GetFileIcon(model), null);

            if (model.IsDirectory)
            {
                // A folder link carries the next LitPathValue, which is "//" at the root and
                // otherwise the current LitPathValue combined with the current PathValue; the
                // clicked folder's name becomes the new PathValue.
                string litPath = String.IsNullOrEmpty(filter.LitPathValue) ? "//" : Path.Combine(filter.LitPathValue, filter.PathValue);
                nameField.AddActionLink(x => x
                    .WithParam("PathValue", model.Name)
                    .WithParam("LitPathValue", litPath)
                    .WithText(model.Name)
                );
            }
            else
            {
                // Only files reach this branch, so the command is always download.
                nameField.AddRowCommand(model.IsDirectory ? "browse" : "download", model.Name, x => x
                        .WithText(model.Name)
                );
            }

            nameField.AddRowCommand("rename", model.Name, x => x
                .WithImage("App_Themes/Default/Images/rename.gif")
            );

            // The edit command appears only for files whose extension is on the editable list; see
            // IsEditable.
            if (IsEditable(model, filter))
            {
                nameField.AddRowCommand("edit_file", model.Name, x => x
                    .WithImage("App_Themes/Default/Images/edit_doc.gif")
                );
            }

            nameField.AddRowCommand("edit_permissions", model.Name, x => x
                    .WithImage("App_Themes/Default/Images/lock_16.gif")
                );

            res.Cells.Add(nameField.Build());

            var sizeField = new DataTableHelper()
                .AddText(GetFileSize(model.Size), null, true).Build();

            res.Cells.Add(sizeField);

            var modifField = new DataTableHelper()
                .AddText(model.Changed.ToString(), null, true).Build();

            res.Cells.Add(modifField);            

            return res;
        }

        public string GetFileIcon(SystemFile obj)
        {
            var fileInstance = obj;
            string imgPath = PortalUtils.GetThemedImage("FileManager/");
            string icon = "";
            if (fileInstance.IsDirectory)
            {
                return imgPath + "OpenFolder.gif";
            }
            // The icon is named after the extension without its dot, so "report.pdf" looks for
            // pdf.png in the themed FileManager folder and falls back to unknown.png when that
            // image is not on disk.
            string fileExt = Path.GetExtension(fileInstance.Name);
            fileExt = fileExt.Length > 0 ? fileExt.Substring(1) : fileExt;
            icon = imgPath + fileExt + ".png";
            if (!File.Exists(HostingEnvironment.MapPath(icon)))
            {
                icon = imgPath + "unknown.png";
            }

            return icon;
        }

        public string GetDownloadLink(string fileName, FileManagerFilter filter)
        {
            string filePath = System.Uri.EscapeUriString(GetFullRelativePath(fileName, filter));
            return PortalUtils.NavigateURL("SpaceID", PanelSecurity.PackageId.ToString(), "DownloadFile=" + filePath);
        }

        private string GetFullRelativePath(string fileName, FileManagerFilter filter)
        {
            // At the root "\" the file name is appended directly, and elsewhere a separator is
            // added first; for example, "\www" and "a.txt" give "\www\a.txt".
            return filter.PathHtmlDecode + (filter.PathHtmlDecode != "\\" ? "\\" + fileName : fileName);
        }

        public bool IsEditable(SystemFile obj, FileManagerFilter filter)
        {
            var fileInstance = obj;
            if (fileInstance.IsDirectory)
                return false;

            // The settings are fetched again on each call, so mapping a folder makes one service
            // call per file.
            SystemSettings settings = ES.Services.Files.GetFileManagerSettings();
            if (!string.IsNullOrEmpty(settings["EditableExtensions"]))
                ALLOWED_EDIT_EXTENSIONS = settings["EditableExtensions"];
            string ext = System.IO.Path.GetExtension(fileInstance.Name);
            // The extension keeps its dot and must equal a list entry exactly, including case, so
            // with the default list "Notes.TXT" is not editable.
            return (ALLOWED_EDIT_EXTENSIONS.Split(',').ToArray()).Contains(ext);
        }

        public string GetFileSize(long size)
        {
            // Sizes are shown in binary units rounded to whole numbers; for example, 3000 bytes is
            // about 2.93 K and shows as "3K". Values below 1024, and values of 1 TiB or more, are
            // returned as plain byte counts with no suffix.
            if (size >= 1024 && size < 1048576)
            {
                return Convert.ToString((int)Math.Round((float)size / 1024)) + "K";
            }
            else if (size >= 1048576 && size < 1073741824)
            {
                return Convert.ToString((int)Math.Round((float)size / 1024 / 1024)) + "M";
            }
            else if (size >= 1073741824 && size < 1099511627776)
            {
                return Convert.ToString((int)Math.Round((float)size / 1024 / 1024 / 1024)) + "G";
            }
            else
            {
                return size.ToString();
            }
        }
    }
}
