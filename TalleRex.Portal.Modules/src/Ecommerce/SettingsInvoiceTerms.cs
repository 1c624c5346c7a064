/*
 * Manages invoice terms. A grid lists them ordered by day count, row commands delete a term or
 * load it into the edit panel, and buttons add, update or mark a default term. The id of the term
 * being edited is kept in ViewState under InvoiceTermID from the EditItem command until the update
 * click. ClearUpdateTermPanel resets that id together with the text boxes and the add and update
 * buttons. The row-command, add and update handlers rebind the grid after the service call even
 * when it fails.
 */
using System;
using System.Linq;
using TalleRex.Portal;

namespace TalleRex.Portal.Ecommerce
{
    public partial class SettingsInvoiceTerms : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindGridView();
            }
        }

        private void BindGridView()
        {
            var list = ES.Services.Ecommerce.GetEcInvoiceTerms();

            // Terms are sorted by TermDays, so terms of 30, 7 and 14 days are shown as 7, 14, 30.
            gvItems.DataSource = list.OrderBy(x => x.TermDays);
            gvItems.DataBind();
        }

        protected void gvItems_RowCommand(object sender, System.Web.UI.WebControls.GridViewCommandEventArgs e)
        {
            // An unparsable argument becomes 0 and is passed to the service unchanged.
            var termId = Utils.ParseInt(e.CommandArgument.ToString(), 0);

            try
            {
                switch (e.CommandName)
                {
                    case "DeleteItem":
                        ES.Services.Ecommerce.DeleteEcInvoiceTerm(termId);
                        // Clearing the panel drops any pending edit, so a later update cannot
                        // target the deleted term's id.
                        ClearUpdateTermPanel();
                        messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
                        break;

                    case "EditItem":
                        var term = ES.Services.Ecommerce.GetEcInvoiceTerm(termId);

                        if (term != null)
                        {
                            txtInvoiceTermName.Text = term.TermName;
                            txtInvoiceTermDays.Text = term.TermDays.ToString();

                            // The id is kept in ViewState so that the update click on a later
                            // postback knows which term to change.
                            ViewState["InvoiceTermID"] = termId;
                        }

                        // When the term is not found, the panel stays in add mode.
                        btnAddInvoiceTerm.Enabled = term == null;
                        btnUpdateInvoiceTerm.Enabled = term != null;
                        break;
                }
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }

            BindGridView();
        }

        void ClearUpdateTermPanel()
        {
            txtInvoiceTermName.Text = txtInvoiceTermDays.Text = string.Empty;

            ViewState["InvoiceTermID"] = null;
            btnAddInvoiceTerm.Enabled = true;
            btnUpdateInvoiceTerm.Enabled = false;
        }

        protected void btnSetDefaultTerm_Click(object sender, EventArgs e)
        {
            try
            {
                // This reads the posted DefaultTerm form field directly; a missing or non-numeric
                // value parses to 0 and is rejected below.
                var termId = Utils.ParseInt(Request.Form["DefaultTerm"], 0);

                if (termId == 0)
                {
                    messageBox.ShowErrorMessage("Default term not selected");
                    return;
                }

                ES.Services.Ecommerce.SetEcDefaultInvoiceTerm(termId);
                messageBox.ShowSuccessMessage("REQUEST_COMPLETE");

                BindGridView();
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }
        }

        protected void btnAddInvoiceTerm_Click(object sender, EventArgs e)
        {
            try
            {
                // int.Parse throws for empty or non-numeric day text; the catch shows the error
                // and nothing is created.
                var term = new EnterpriseServer.Base.Ecommerce.InvoiceTerm()
                {
                    TermName = txtInvoiceTermName.Text,
                    TermDays = int.Parse(txtInvoiceTermDays.Text),
                };

                ES.Services.Ecommerce.CreateEcInvoiceTerm(term);
                txtInvoiceTermName.Text = txtInvoiceTermDays.Text = string.Empty;

                messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }

            BindGridView();
        }

        protected void btnUpdateInvoiceTerm_Click(object sender, EventArgs e)
        {
            // Without a term loaded by EditItem, the click does nothing, not even a rebind.
            if (ViewState["InvoiceTermID"] == null)
            {
                return;
            }
            
            try
            {
                var term = new EnterpriseServer.Base.Ecommerce.InvoiceTerm()
                {
                    TermId = (int)ViewState["InvoiceTermID"],
                    TermName = txtInvoiceTermName.Text,
                    TermDays = int.Parse(txtInvoiceTermDays.Text),
                };
            
                ES.Services.Ecommerce.UpdateEcInvoiceTerm(term);
                ClearUpdateTermPanel();

                messageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
            }

            BindGridView();
        }

        protected string IsChecked(bool val)
        {
            // Gives the text checked for true and an empty string for false.
            if (val)
            {
                return "checked";
            }
            else
            {
                return "";
            }
        }
    }
}
