/*
 * Renders a payment receipt as a PDF from the PaymentReceipt template, with the receipt under the
 * Receipt key. Before the data is bound, the receipt items section is spliced in at its
 * placeholder comment when the receipt has any payment items or a positive overpayment. Otherwise
 * the placeholder stays and the section is absent.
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
    public class PaymentReceiptPdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        /// <summary>
        /// Must match the HTML comment in PaymentReceipt.html exactly, or Replace changes nothing
        /// and the items section never appears.
        /// </summary>
        private const string PaymentItemsHolderName = "<!-- ReceiptPaymentItemsPlaceHolder -->";
        /// <summary>
        /// Holds the PaymentReceipt template name, the main layout for this document.
        /// </summary>
        private readonly string _invoiceHtmlTemplateName;
        private readonly Defer<IOrganizationController> _organizationController;

        private readonly string _paymentItemsHtmlTemplateName;
        private readonly PaymentReceipt _receipt;
        private readonly Defer<IUserController> _userController;

        public PaymentReceiptPdfGenerator(PaymentReceipt receipt, Defer<IUserController> userController, Defer<IOrganizationController> organizationController)
        {
            _userController = userController;
            _paymentItemsHtmlTemplateName = $"{BaseNameSpace}.Templates.ReceiptPaymentItems.html";
            _invoiceHtmlTemplateName = $"{BaseNameSpace}.Templates.PaymentReceipt.html";
            _organizationController = organizationController;
            _receipt = receipt;
        }

        protected override Hashtable GetDocumentData()
        {
            return new TemplateHashtable(_receipt.Customer, _userController.Value, _organizationController.Value)
                   {
                       ["Receipt"] = _receipt
                   };
        }

        protected override string GetDocumentTemplate()
        {
            var documentTemplate = GetResourceContent(_invoiceHtmlTemplateName);

            // For example, no payment items and an overpayment of 5.00 still inserts the section,
            // while no items and an overpayment of 0 or less leaves it out.
            if (_receipt.PaymentItems.Any() || (_receipt.OverpaymentAmount > decimal.Zero))
            {
                documentTemplate = documentTemplate.Replace(PaymentItemsHolderName, GetResourceContent(_paymentItemsHtmlTemplateName));
            }

            return documentTemplate;
        }
    }
}
