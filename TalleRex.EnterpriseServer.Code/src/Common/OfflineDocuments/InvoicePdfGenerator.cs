/*
 * Renders an invoice as a PDF by loading the Invoice HTML template and splicing in optional
 * fragments before the data is bound. When the invoice counts as paid, a paid stamp replaces the
 * paid-marker comment. When the invoice has any payment items, a payment items section replaces
 * its own comment. Paid status is either derived from a zero total due or given explicitly by the
 * caller.
 */
using System.Collections;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Templates;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments
{
    public class InvoicePdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        /// <summary>
        /// These are the exact HTML comments searched for in Invoice.html. The text must match the
        /// template character for character, or Replace finds nothing and the fragment is left out.
        /// </summary>
        private const string PaidMarkerHolderName = "<!-- PaidMarkerPlaceHolder -->";
        private const string PaymentItemsHolderName = "<!-- InvoicePaymentItemsPlaceHolder -->";
        private readonly Invoice _invoice;
        private readonly string _invoiceHtmlTemplateName;
        private readonly bool _isPaid;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly string _paidMarkHtmlTemplateName;
        private readonly string _paymentItemsHtmlTemplateName;
        private readonly Defer<IUserController> _userController;

        public InvoicePdfGenerator(Invoice invoice, Defer<IUserController> userController, Defer<IOrganizationController> organizationController)
        {
            _invoice = invoice;
            _paymentItemsHtmlTemplateName = $"{BaseNameSpace}.Templates.InvoicePaymentItems.html";
            _paidMarkHtmlTemplateName = $"{BaseNameSpace}.Templates.InvoicePaidMark.html";
            _invoiceHtmlTemplateName = $"{BaseNameSpace}.Templates.Invoice.html";
            _userController = userController;
            // Paid only when nothing is due: a TotalDueAmount of 0.00 gives true, while 0.01 gives
            // false.
            _isPaid = invoice.TotalDueAmount == decimal.Zero;
            _organizationController = organizationController;
        }

        /// <summary>
        /// Use this overload when paid status should not follow TotalDueAmount, for example to
        /// stamp or not stamp regardless of the amount still due.
        /// </summary>
        public InvoicePdfGenerator(Invoice invoice, bool isPaid, Defer<IUserController> userController, Defer<IOrganizationController> organizationController)
        {
            _invoice = invoice;
            _paymentItemsHtmlTemplateName = $"{BaseNameSpace}.Templates.InvoicePaymentItems.html";
            _paidMarkHtmlTemplateName = $"{BaseNameSpace}.Templates.InvoicePaidMark.html";
            _invoiceHtmlTemplateName = $"{BaseNameSpace}.Templates.Invoice.html";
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
            var documentTemplate = GetResourceContent(_invoiceHtmlTemplateName);

            if (_isPaid)
            {
                documentTemplate = documentTemplate.Replace(PaidMarkerHolderName, GetResourceContent(_paidMarkHtmlTemplateName));
            }

            // With no payment items the placeholder comment stays in the HTML unchanged, and a
            // browser does not display an HTML comment.
            if (_invoice.PaymentItems.Any())
            {
                documentTemplate = documentTemplate.Replace(PaymentItemsHolderName, GetResourceContent(_paymentItemsHtmlTemplateName));
            }

            return documentTemplate;
        }
    }
}
