/*
 * Builds an HTML document as UTF-8 bytes by merging an embedded master page with a body template
 * and data that a subclass supplies. GenerateDocument reads the master page and replaces its
 * placeholder comment with GetDocumentTemplate's text. It then passes the merged template and
 * GetDocumentData's hashtable to the package controller's EvaluateTemplate. The master page
 * resource name is built from the concrete subclass's namespace.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TalleRex.EnterpriseServer;
using RestSharp.Extensions;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates
{
    public abstract class HtmlGeneratorTemplate
    {
        private readonly string _masterPageResourceName;
        private string _placeHolderName = "<!-- DocumentContentPlaceHolder -->";

        protected abstract Hashtable GetDocumentData();

        protected abstract string GetDocumentTemplate();

        private protected HtmlGeneratorTemplate()
        {
            // GetType returns the runtime subclass, so the prefix follows the derived type's
            // namespace rather than this class's.
            _masterPageResourceName = BaseNameSpace + ".Templates.DocumentsHtmlMasterPage.html";
        }

        protected string BaseNameSpace
        {
            get
            {
                // Example: a subclass A.B.Report splits into A, B, Report and yields "A.B"; a type
                // without a namespace yields an empty prefix.
                string[] parts = GetType().FullName?.Split('.');
                return parts != null ? string.Join(".", parts.Take(parts.Length - 1)) : "";
            }
        }

        /// <summary>
        /// Generates HTML document
        /// </summary>
        /// <param name="packageController">Package controller instance</param>
        /// <returns></returns>
        public byte[] GenerateDocument(Lazy<IPackageController> packageController)
        {
            string masterPageHtmlTemplate = GetDocumentMasterPage();
            string documentTemplate = GetDocumentTemplate();

            // Replace swaps every occurrence; if the master page lacks the placeholder or is
            // empty, the body template never reaches the output.
            string htmlTemplate = masterPageHtmlTemplate.Replace(_placeHolderName, documentTemplate);

            // evaluate the template
            Hashtable data = GetDocumentData();
            string htmlDocument = packageController.Value.EvaluateTemplate(htmlTemplate, data);

            // encode html document
            return Encoding.UTF8.GetBytes(htmlDocument);
        }

        /// <summary>
        /// Gets document master page content
        /// </summary>
        /// <returns></returns>
        protected string GetDocumentMasterPage()
        {
            return GetResourceContent(_masterPageResourceName);
        }

        internal static string GetResourceContent(string resourceName)
        {
            string ret = string.Empty;
            // Only the assembly containing this class is searched; a missing resource gives a null
            // stream and an empty string.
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

        internal static byte[] GetResourceContentInByte(string resourceName)
        {
            // Starting with an empty array makes a missing resource return zero bytes rather than
            // null.
            var ret = new byte[0];
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    ret = stream.ReadAsBytes();
                }
            }
            return ret;
        }
    }
}
