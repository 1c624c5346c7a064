/*
 * Pairs the InvoiceDemo.html template with an empty data table, so the template is given no
 * values; DemoPdfGenerator uses the same template and data with the PDF base class instead of
 * HtmlGeneratorTemplate.
 */
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using System.Collections;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class DemoHtmlGenerator : HtmlGeneratorTemplate
    {
        private readonly string _documentHtmlTemplate;

        public DemoHtmlGenerator()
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
