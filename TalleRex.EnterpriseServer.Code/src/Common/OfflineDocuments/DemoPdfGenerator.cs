/*
 * Produces the demo invoice as a PDF from the same embedded InvoiceDemo template as the HTML demo,
 * with an empty data table so no caller data reaches the document.
 */
using System.Collections;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class DemoPdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly string _documentHtmlTemplate;
        public DemoPdfGenerator()
        {
            _documentHtmlTemplate = $"{BaseNameSpace}.Templates.InvoiceDemo.html";
        }
        protected override Hashtable GetDocumentData()
        {
            // A fresh empty table on each call; no keys are supplied.
            return new Hashtable();
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_documentHtmlTemplate);
        }
    }
}
