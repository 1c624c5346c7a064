/*
 * Pairs the InvoiceDemo.html template with an empty data table for the
 * PdfGeneratorTemplateSelectpdf base class; DemoHtmlGenerator uses the same template and data with
 * HtmlGeneratorTemplate.
 */
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using System.Collections;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class DemoPdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly string _documentHtmlTemplate;

        public DemoPdfGenerator()
        {
            _documentHtmlTemplate = BaseNameSpace + ".Templates.InvoiceDemo.html";
        }

        protected override Hashtable GetDocumentData()
        {
            return new Hashtable();
        }

        protected override string GetDocumentTemplate()
        {
            return GetResourceContent(_documentHtmlTemplate);
        }
    }
}
