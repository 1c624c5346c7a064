/*
 * Records an offline payment against a subscription and spreads it over the subscription's unpaid
 * invoices. On first load the payment-type dropdown and the invoice grid are filled. On save, the
 * amounts typed into the grid rows are gathered and sent to the ecommerce service together with
 * the total amount, comment, attachments, transaction type and check number, and the user is then
 * redirected to the subscription edit page. Dropdown values carry two meanings by sign: a negative
 * value is a negated built-in transaction type, and a positive value is a customer payment profile
 * id. Changing the total amount clears and disables every per-invoice box and rewrites the grid
 * footer.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using ES = TalleRex.Portal.Code.ES;
using System.Collections.Generic;
using TalleRex.Extensions;

namespace TalleRex.Portal.Ecommerce
{
    public partial class Subscriptions_OfflinePayment : TalleRexModuleBase
    {
        #region Fields

        /// <summary>
        /// Backing cache for the Subscription property. It is filled on first read and reused for
        /// the rest of the request.
        /// </summary>
        private Subscription _subscription;

        #endregion

        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding runs only on the first request, so on postbacks the grid rows keep the
            // amounts the user typed for btnSave_Click to read.
            if (!IsPostBack)
            {
                BindPaymentProfiles();
                BindInvoicesGridView();

                lblCaption.Text = ES.Services.Ecommerce.GetEcSubscriptionCaption(PanelSecurity.SelectedUserId, RecordId);

                // The client-side progress dialog covers the postback that txtAmount_OnTextChanged
                // handles on the server.
                txtAmount.Attributes["onchange"] = "ShowProgressDialogUpdatePanel('Calculating invoice payments...');";
            }
        }

        private void BindInvoicesGridView()
        {
            var invoices = ES.Services.Ecommerce.GetSubscriptionNotPaidInvoices(PanelSecurity.SelectedUserId, RecordId);

            // Invoices are listed oldest first by CreatedAt.
            invoices = invoices.OrderBy(i => i.CreatedAt).ToArray();

            gvInvoiceItems.DataSource = invoices;
            gvInvoiceItems.DataBind();
        }

        private void BindPaymentProfiles()
        {
            // Built-in types are stored negated so they can share one value space with profile
            // ids, and btnSave_Click negates them back. Local profiles are left out, and Union
            // drops any entry whose Text and Value both repeat an earlier one.
            var paymentProfiles = new[]
            {
                new {Text = EsTransactionType.ChargeOffline.ToString(), Value = (int) EsTransactionType.ChargeOffline*-1},
                new {Text = Utils.GetEnumDescription(EsTransactionType.OtherPayment), Value = (int) EsTransactionType.OtherPayment*-1},
            }.Union(ES.Services.Ecommerce.GetCustomerPaymentProfiles(PanelSecurity.SelectedUserId)
                .Where(o => !o.IsLocal())
                .Select(o => new
                {
                    Text = o.ToString(),
                    Value = o.Id
                })).ToArray();
            // The current selection is read before DataBind replaces the items and is then
            // restored, so rebinding does not lose the user's choice.
            var prevDdlUserValue = this.ddlPaymentProfile.SelectedValue;
            ddlPaymentProfile.DataSource = paymentProfiles;
            ddlPaymentProfile.DataBind();

            if (!String.IsNullOrEmpty(prevDdlUserValue))
            {
                this.ddlPaymentProfile.SelectedValue = prevDdlUserValue;
            }

            // The offline-mode row is shown only for a real profile (a positive id) and only when
            // the role grants access. An empty selection counts as 0 and hides it.
            var selectedPaymentProfileId = String.IsNullOrEmpty(this.ddlPaymentProfile.SelectedValue) ? 0 : int.Parse(this.ddlPaymentProfile.SelectedValue);
            this.rowOfflineMode.Visible = selectedPaymentProfileId > 0 && IsOfflineModeAllowed();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }
            try
            {
                var payments = new List<EcInvoicePayments>();
                foreach (GridViewRow row in this.gvInvoiceItems.Rows)
                {
                    TextBox txtPayment = row.FindControl("txtPayment") as TextBox;
                    // Rows left blank are skipped, so only invoices given an amount are paid.
                    if (txtPayment == null || txtPayment.Text.IsNullOrWhiteSpace())
                    {
                        continue;
                    }

                    decimal paymentAmount;
                    decimal.TryParse(txtPayment.Text, out paymentAmount);

                    int invoiceId;
                    // The invoice id is taken from the text of the second grid cell.
                    int.TryParse(row.Cells[1].Text, out invoiceId);

                    // A row whose amount or invoice id fails to parse, or is zero or negative,
                    // gets an error message and nothing is saved.
                    if (invoiceId > 0 && paymentAmount > 0)
                    {
                        payments.Add(new EcInvoicePayments
                        {
                            InvoiceId = invoiceId,
                            UserId = PanelSecurity.SelectedUserId,
                            Amount = paymentAmount
                        });
                    }
                    else
                    {
                        ShowErrorMessage("Error processing invoices payments.");
                        return;
                    }
                }

                // The sign of the value picks the type. A value equal to -(int)OtherPayment
                // becomes OtherPayment again. A positive id such as 12, or an empty selection (0),
                // yields PayPal.
                var paymentProfileId = String.IsNullOrEmpty(this.ddlPaymentProfile.SelectedValue) ? 0 : int.Parse(this.ddlPaymentProfile.SelectedValue);
                var transactionType = paymentProfileId < 0 ? (EsTransactionType)Enum.ToObject(typeof(EsTransactionType), -paymentProfileId) : EsTransactionType.PayPal;
                // The profile id is sent only when positive, otherwise null. The check number is
                // sent only for ChargeOffline. A total that decimal.Parse rejects throws, and the
                // catch below handles it.
                ES.Services.Ecommerce.ProcessEcSubscriptionOfflinePayment(PanelSecurity.SelectedUserId, RecordId, paymentProfileId > 0 ? paymentProfileId : (int?) null,
                    decimal.Parse(txtAmount.Text.Trim()),
                    payments.ToArray(),
                    txtComment.Text,
                    fileAttachment.FileIds,
                    transactionType,
                    transactionType == EsTransactionType.ChargeOffline ? this.txtCheckNumber.Text : null,
                    this.chkOfflineMode.Checked);

                RedirectToSubscription();
            }
            catch (Exception ex)
            {
                // Any failure from parsing or from the service is shown in the message box, and
                // the page stays put without redirecting.
                ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        private Subscription Subscription
        {
            // Loaded once per request through the ?? assignment, then served from _subscription.
            get { return this._subscription ?? (this._subscription = ES.Services.Ecommerce.GetEcSubscription(PanelSecurity.SelectedUserId, RecordId)); }
        }

        #endregion

        #region Properties

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToSubscription();
        }

        public int RecordId
        {
            get
            {
                return PanelRequest.GetInt("RecordId");
            }
        }

        public int ParentId
        {
            get { return PanelRequest.GetInt("ParentId"); }
        }

        /// <summary>
        /// ParentId is added to the edit URL only when it is nonzero, so add-on subscriptions
        /// return to their parent context.
        /// </summary>
        private void RedirectToSubscription()
        {
            Response.Redirect(EditUrl("UserID", PanelRequest.UserID.ToString(), "subscriptions_edit", String.Concat("RecordId=", RecordId.ToString()),
                ParentId == 0 ? "" : String.Concat("ParentId=", ParentId.ToString())));
        }

        #endregion

        #region Controls

        /// <summary>
        /// Returns a javascript: link that opens a 1024x768 popup. The absolute invoice PDF address
        /// is built from the current request's scheme and host, then escaped as the file parameter
        /// of the relative PdfViewer path. An empty id gives null.
        /// </summary>
        public string GetInvoiceUrl(string invoiceId)
        {
            if (string.IsNullOrEmpty(invoiceId))
            {
                return null;
            }
            var baseUrl = Request.Url.GetComponents(UriComponents.SchemeAndServer,
                UriFormat.Unescaped);

            var invoiceUrl = $"{baseUrl}/api/EcInvoicePdf?invoiceId={invoiceId}&userId={PanelRequest.UserID}";
            var url = "api/PdfViewer?file=" + Uri.EscapeDataString(invoiceUrl);

            return "javascript:void(window.open('" + url + "', 'Invoice', 'height=768,width=1024'));";
        }

        protected void ddlPaymentProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedPaymentProfileId = String.IsNullOrEmpty(this.ddlPaymentProfile.SelectedValue) ? 0 : int.Parse(this.ddlPaymentProfile.SelectedValue);
            // The check-number row and its validator are active only when the value is exactly -8.
            // Any other value hides the row and turns the validator off, so the validator cannot
            // block saving.
            this.valRequiredCheckNumber.Enabled = this.rowCheckNumber.Visible = selectedPaymentProfileId < 0 && selectedPaymentProfileId == -8;
            this.rowOfflineMode.Visible = selectedPaymentProfileId > 0 && IsOfflineModeAllowed();
        }

        private bool IsOfflineModeAllowed()
        {
            // Both role checks allow the row when the access level is Full or Access. Any other
            // level denies it.
            var roleAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "rowOfflineMode");
            return roleAccess == RoleAccessType.Full
                                 || roleAccess == RoleAccessType.Access;
        }

        protected bool IsCommentAllowed()
        {
            var roleAccess = PeerRoleHelper.GetRoleAccess("Ecommerce", "rowCommentPayment");
            return roleAccess == RoleAccessType.Full
                                 || roleAccess == RoleAccessType.Access;
        }

        protected void txtAmount_OnTextChanged(object sender, EventArgs e)
        {
            // Returns early if the grid has no rows, or stops at the first row missing its payment
            // box, before the footer is touched.
            if (gvInvoiceItems.Rows.Count == 0)
            {
                return;
            }
            foreach (var row in gvInvoiceItems.Rows)
            {
                TextBox txtPayment = (row as GridViewRow).FindControl("txtPayment") as TextBox;
                if (txtPayment == null)
                {
                    return;
                }

                // Per-invoice amounts are wiped and locked once a total is entered.
                txtPayment.Text = "";
                txtPayment.Enabled = false;
            }
            
            Label lblPaymentDue = gvInvoiceItems.FooterRow.FindControl("txtPaymentDue") as Label;
            Label lblAppliedPayment = gvInvoiceItems.FooterRow.FindControl("txtAppliedPayment") as Label;
            Label lblOverPayment = gvInvoiceItems.FooterRow.FindControl("txtOverPayment") as Label;
            Label lblOverPaymentText = gvInvoiceItems.FooterRow.FindControl("lblOverPayment") as Label;

            if (lblPaymentDue == null
                || lblAppliedPayment == null
                || lblOverPayment == null
                || lblOverPaymentText == null)
            {
                return;
            }

            var zeroValue = 0.00m;
            // With nothing applied, payment due and applied payment both read 0.00, and the whole
            // total is reported as the difference. For example, 150 shows "Overpayment 150.00" and
            // -20 shows "Underpayment 20.00". Text that does not parse counts as 0 and hides the
            // label.
            lblPaymentDue.Text = lblAppliedPayment.Text = zeroValue.ToString("N2");

            decimal paymentInput;
            decimal.TryParse(txtAmount.Text, out paymentInput);

            lblOverPaymentText.Visible = lblOverPayment.Visible = paymentInput != zeroValue;
            lblOverPaymentText.Text = paymentInput < zeroValue ? "Underpayment" : "Overpayment";
            lblOverPayment.Text = Math.Abs(paymentInput - zeroValue).ToString("N2");

            // The update panel is refreshed explicitly so the cleared rows and new footer reach
            // the browser on the partial postback.
            this.updPanelInvoices.Update();
        }

        #endregion
    }
}
