/*
 * Builds a payment receipt's HTML template for the PDF base class, along with a data table holding
 * the receipt under Receipt, with the receipt's customer passed to TemplateHashtable.
 * GetDocumentTemplate reads PaymentReceipt.html. When there is something to list, it swaps the
 * ReceiptPaymentItemsPlaceHolder comment for the ReceiptPaymentItems.html fragment.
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
    public class PaymentReceiptPdfGenerator : PdfGeneratorTemplateSelectpdf
    {
        private readonly string _invoiceHtmlTemplateName;
        private readonly string _paymentItemsHtmlTemplateName;
        private const string PaymentItemsHolderName = "<!-- ReceiptPaymentItemsPlaceHolder -->";
        private readonly PaymentReceipt _receipt;
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<IOrganizationController> _organizationController;

        public PaymentReceiptPdfGenerator(PaymentReceipt receipt, Lazy<IUserController> userController, Lazy<IOrganizationController> organizationController)
        {
            _userController = userController;
            _paymentItemsHtmlTemplateName = BaseNameSpace + ".Templates.ReceiptPaymentItems.html";
            _invoiceHtmlTemplateName = BaseNameSpace + ".Templates.PaymentReceipt.html";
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
            var templateText = GetResourceContent(_invoiceHtmlTemplateName);
            // The fragment goes in when there are payment items or the overpayment is positive. No
            // items with an overpayment of 5 still inserts it, while no items with 0 leaves the
            // placeholder as an HTML comment. PaymentItems must not be null.
            if (_receipt.PaymentItems.Any() || _receipt.OverpaymentAmount > 0)
            {
                templateText = templateText.Replace(PaymentItemsHolderName, GetResourceContent(_paymentItemsHtmlTemplateName));
            }

            return templateText;
        }
    }
}
