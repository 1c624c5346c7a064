/*
 * Produces the demo invoice as HTML from the embedded InvoiceDemo template, handing it an empty
 * data table so nothing from the caller is fed into it.
 */
using System.Collections;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class DemoHtmlGenerator : HtmlGeneratorTemplate
    {
        private readonly string _documentHtmlTemplate;
        public DemoHtmlGenerator()
        {
            _documentHtmlTemplate = $"{BaseNameSpace}.Templates.InvoiceDemo.html";
        }
        protected override Hashtable GetDocumentData()
        {
            return new Hashtable();
        }

        protected override string GetDocumentTemplate()
        {
            // Called through the HtmlGeneratorTemplate class name; the resource name is the same
            // one DemoPdfGenerator uses.
            return HtmlGeneratorTemplate.GetResourceContent(_documentHtmlTemplate);
        }
    }
}
