/*
 * Produces a PDF by building the HTML the same way as the HTML template, then handing it to a
 * subclass converter along with a file URL for media. GenerateDocument stores the hosting
 * environment and merges the embedded DocumentsMasterPage resource with GetDocumentTemplate at the
 * placeholder comment. It evaluates the result with GetDocumentData through the package controller
 * and calls ConvertHtmlToPdf. Resource names for the master page and footer are prefixed with the
 * concrete subclass's namespace.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Hosting;
using TalleRex.EnterpriseServer;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates
{
    public abstract class PdfGeneratorTemplate
    {
        private readonly string _masterPageResourceName;
        private readonly string _documentPageFooter;
        private IHostingEnvironment _hostingEnvironment;
        private string _placeHolderName = "<!-- DocumentContentPlaceHolder -->";
        private string _smartAdminFolderName = "SmartAdmin";

        protected abstract Hashtable GetDocumentData();

        protected abstract string GetDocumentTemplate();

        /// <summary>
        /// baseUrl receives a file URL ending in a slash, built in GenerateDocument.
        /// </summary>
        protected abstract byte[] ConvertHtmlToPdf(string htmlDocument, string baseUrl);

        private protected PdfGeneratorTemplate()
        {
            var nameSpace = BaseNameSpace;
            _documentPageFooter = nameSpace + ".Templates.DocumentPageFooter.html";
            _masterPageResourceName = nameSpace + ".Templates.DocumentsMasterPage.html";
        }

        protected string BaseNameSpace
        {
            get
            {
                string[] parts = GetType().FullName?.Split('.');
                return parts != null ? string.Join(".", parts.Take(parts.Length - 1)) : "";
            }
        }

        /// <summary>
        /// Generates PDF document
        /// </summary>
        /// <param name="packageController">Package controller instance</param>
        /// <param name="hostingEnvironment">Hosting environment</param>
        /// <returns></returns>
        public byte[] GenerateDocument(Lazy<IPackageController> packageController, IHostingEnvironment hostingEnvironment)
        {
            // Kept in a field because GetSmartAdminFilesPath reads it. It must be set before that
            // call, stays set on this instance, and null selects the assembly-folder fallback.
            _hostingEnvironment = hostingEnvironment;

            string masterPageHtmlTemplate = GetDocumentMasterPage();
            string documentTemplate = GetDocumentTemplate();

            string htmlTemplate = masterPageHtmlTemplate.Replace(_placeHolderName, documentTemplate);

            // evaluate the template
            Hashtable data = GetDocumentData();
            string htmlDocument = packageController.Value.EvaluateTemplate(htmlTemplate, data);

            // conver html to pdf
            string mediaFilesPath = "file:///" + GetSmartAdminFilesPath().Replace("\\", "/").TrimEnd('/') + "/";
            return ConvertHtmlToPdf(htmlDocument, mediaFilesPath);
        }


        /// <summary>
        /// Virtual so a subclass can point media at another folder.
        /// </summary>
        protected virtual string GetSmartAdminFilesPath()
        {
            // Joins BelneTiaPath and the folder with a forward slash; GenerateDocument later turns
            // any backslashes into forward slashes.
            if (_hostingEnvironment != null)
                return _hostingEnvironment.BelneTiaPath + "/" + _smartAdminFolderName;
            else
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", _smartAdminFolderName);
        }

        /// <summary>
        /// Gets document master page
        /// </summary>
        /// <returns></returns>
        protected string GetDocumentMasterPage()
        {
            return GetResourceContent(_masterPageResourceName);
        }

        /// <summary>
        /// Gets document footer
        /// </summary>
        /// <returns></returns>
        protected string GetDocumentPageFooter()
        {
            // Returns the footer resource text for subclasses, empty when the resource is missing.
            return GetResourceContent(_documentPageFooter);
        }

        protected string GetResourceContent(string resourceName)
        {
            string ret = string.Empty;
            // Searches only the assembly containing this class; a missing resource yields an empty
            // string.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        ret = reader.ReadToEnd();
                    }
                }
            }
            return ret;
        }
    }
}
