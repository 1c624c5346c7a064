/*
 * Supplies transaction rows and counts for the selected user from the enterprise server,
 * classifies transaction type codes as payments, and builds JavaScript snippets. Those snippets
 * either open invoice, account statement or payment receipt PDFs in a viewer or download a file.
 * The list and count methods send the same RecordId and openInvoices filters, so paging totals
 * match the rows shown.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public class EcommerceHelper
	{
		public DataTable GetTransactionsItems(string sortColumn, int maximumRows, int startRowIndex, int openInvoices)
		{
			// A RecordId of 0 in the request is sent as null. openInvoices acts as a flag where
			// only 1 means true, so a value of 2 is sent as false.
			return ES.Services.Ecommerce.GetTransactionsDataSource(
				PanelSecurity.SelectedUserId,
				PanelRequest.GetInt("RecordId") == 0 ? (int?)null : PanelRequest.GetInt("RecordId"),
				sortColumn,
				startRowIndex, maximumRows,
				openInvoices == 1);
		}

		public int GetTransactionsItemsCount(int openInvoices)
		{
			return ES.Services.Ecommerce.GetTransactionsDataSourceCount(
				PanelSecurity.SelectedUserId,
				PanelRequest.GetInt("RecordId") == 0 ? (int?)null : PanelRequest.GetInt("RecordId"),
				openInvoices == 1);
		}

		public static bool IsPaymentTransaction(int transactionType)
		{
			switch (transactionType)
			{
				// Codes 0, 4, 8 and 9 are payments; any other value, negatives included, falls
				// through to false.
				case 0:
				case 4:
				case 8:
				case 9:
					return true;
			}
			return false;
		}

		public static string GetInvoiceUrl(string invoiceId, HttpRequest request)
		{
			if (string.IsNullOrEmpty(invoiceId))
				return null;
			// The absolute PDF address comes from the current request's scheme and host. It is
			// then fully escaped so it travels as the single file parameter of the relative viewer
			// path.
			var hostPath = request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);
			var url = string.Format("{0}/api/EcInvoicePdf?invoiceId={1}&userId={2}", hostPath, invoiceId, PanelRequest.UserID);
			var url1 = "api/PdfViewer?file=" + Uri.EscapeDataString(url);
			return "javascript:void(window.open('" + url1 + "'), 'Invoice', 'height=768,width=1024');";
		}

		public static string GetAccountStatementUrl(string subscriptionId, HttpRequest request)
		{
			if (string.IsNullOrEmpty(subscriptionId))
				return null;
			var hostPath = request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);
			var url = string.Format("{0}/api/EcAccountStatementPdf?subscriptionId={1}&userId={2}", hostPath, subscriptionId, PanelRequest.UserID);
			var url1 = "api/PdfViewer?file=" + Uri.EscapeDataString(url);
			return "javascript:void(window.open('" + url1 + "'), 'Invoice', 'height=768,width=1024');";
		}

		public static string GetPaymentReceiptUrl(string transactionId, HttpRequest request)
		{
			if (string.IsNullOrEmpty(transactionId))
				return null;
			var hostPath = request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);
			var url = string.Format("{0}/api/EcPaymentReceiptPdf?transactionId={1}&userId={2}", hostPath, transactionId, PanelRequest.UserID);
			var url1 = "api/PdfViewer?file=" + Uri.EscapeDataString(url);
			return "javascript:void(window.open('" + url1 + "'), 'Invoice', 'height=768,width=1024');";
		}

		public static string GetAttachmentUrl(string fileId)
		{
			if (string.IsNullOrEmpty(fileId))
				return null;
			// Inline script that sends the current window to the download handler, with fileId
			// appended without escaping.
			return "window.location.href='/Handlers/DownloadHandler.ashx?fileId=" + fileId + "';";
		}
	}
}
