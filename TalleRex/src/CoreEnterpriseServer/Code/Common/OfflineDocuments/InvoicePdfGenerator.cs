/*
 * Builds an invoice's HTML template for the PDF base class, along with a data table holding the
 * invoice and its customer. GetDocumentTemplate starts from Invoice.html and swaps HTML-comment
 * placeholders for other template fragments. The paid mark goes in when the generator was built
 * with isPaid true, and the payment-items block goes in when the invoice has payment items. A
 * placeholder that is not swapped stays in the HTML as a comment.
 */
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using System;
using System.Collections;
using System.Linq;

namespace TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments
{
    public class InvoicePdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly string _invoiceHtmlTemplateName;
        private readonly string _paidMarkHtmlTemplateName;
        private readonly string _paymentItemsHtmlTemplateName;
        /// <summary>
        /// These exact strings must appear in Invoice.html for Replace to insert anything;
        /// string.Replace matches case-sensitively and swaps every occurrence.
        /// </summary>
        private const string PaidMarkerHolderName = "<!-- PaidMarkerPlaceHolder -->";
        private const string PaymentItemsHolderName = "<!-- InvoicePaymentItemsPlaceHolder -->";
        private readonly Invoice _invoice;
        private readonly bool _isPaid;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;

        /// <summary>
        /// Leaves _isPaid at false, so invoices built this way never get the paid mark.
        /// </summary>
        public InvoicePdfGenerator(Invoice invoice, Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController)
        {
            _invoice = invoice;
            _paymentItemsHtmlTemplateName = BaseNameSpace + ".Templates.InvoicePaymentItems.html";
            _paidMarkHtmlTemplateName = BaseNameSpace + ".Templates.InvoicePaidMark.html";
            _invoiceHtmlTemplateName = BaseNameSpace + ".Templates.Invoice.html";
            _userController = userController;
            _organizationController = organizationController;
        }

        public InvoicePdfGenerator(Invoice invoice, bool isPaid, Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController)
        {
            _invoice = invoice;
            _paymentItemsHtmlTemplateName = BaseNameSpace + ".Templates.InvoicePaymentItems.html";
            _paidMarkHtmlTemplateName = BaseNameSpace + ".Templates.InvoicePaidMark.html";
            _invoiceHtmlTemplateName = BaseNameSpace + ".Templates.Invoice.html";
            _isPaid = isPaid;
            _userController = userController;
            _organizationController = organizationController;
        }

        protected override Hashtable GetDocumentData()
        {
            return new TemplateHashtable(_invoice.Customer, _userController.Value, _organizationController.Value)
            {
                ["Customer"] = _invoice.Customer,
                ["Invoice"] = _invoice
            };
        }

        protected override string GetDocumentTemplate()
        {
            var templateText = GetResourceContent(_invoiceHtmlTemplateName);
            if (_isPaid)
            {
                templateText = templateText.Replace(PaidMarkerHolderName, GetResourceContent(_paidMarkHtmlTemplateName));
            }
            // PaymentItems must not be null here. For example, an unpaid invoice with two payment
            // items gets only the payment-items fragment, and a paid invoice with none gets only
            // the paid mark.
            if (_invoice.PaymentItems.Any())
            {
                templateText = templateText.Replace(PaymentItemsHolderName, GetResourceContent(_paymentItemsHtmlTemplateName));
            }

            return templateText;
        }
    }
}
