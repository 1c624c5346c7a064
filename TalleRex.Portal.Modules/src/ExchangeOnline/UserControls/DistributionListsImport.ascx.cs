/*
 * Lets a user pick distribution lists that exist in the hosted Exchange organization but not yet
 * in Exchange Online, and import them. Page_Load hides the import button when the organization has
 * no Office 365 tenant, and it fills the grid only on the postback whose event argument asks for
 * it. The import button handler reads the checked rows back out of the grid through
 * GetGridViewAccounts and calls the import service with them. It then reports the outcome to the
 * hosting page through the ImportFinished event as a warning, an information message or an error.
 */
namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    #region Usings
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web.UI.WebControls;

    using TalleRex.EnterpriseServer;
    using TalleRex.Portal.UserControls;
    using TalleRex.Providers.HostedSolution;
    #endregion

    #region class DistributionListsImport

    public class DistributionListsImport : TalleRexControlBase
    {
        #region Controls

        protected TalleRex.Portal.SkinControls.SimpleButton updateModal;
        protected TalleRex.Portal.SkinControls.SimpleButton btImportFromExchange;
        protected Localize headerImportDistributionLists;
        protected GridView gvDistributionListsImport;
        protected TalleRex.Portal.SkinControls.SimpleButton btnModalImportGroups;
        protected TalleRex.Portal.SkinControls.SimpleButton btnModalCancel;

        #endregion

        #region Public Events

        /// <summary>
        /// Import finished
        /// </summary>
        public event MessageEventHandler ImportFinished;

        #endregion

        #region Page Events

        /// <summary>
        /// The Page_Load server event handler on this user control is used
        /// to initialise GridView from database
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">args</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            var organizationO365Settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);

            // A settings object with a null TenantId is treated the same as having no settings at
            // all, but an empty TenantId string still counts as present.
            if (organizationO365Settings != null && organizationO365Settings.TenantId != null)
            {
                // The grid is bound only on this postback argument and is not rebound on other
                // postbacks, so the import click works on the rows the grid already has.
                if (this.Request["__EVENTARGUMENT"] == "import_distributionLists_from_exchange")
                {
                    this.BindGroupsList();
                }
            }
            else
            {
                this.btImportFromExchange.Visible = false;
            }
        }

        /// <summary>
        /// Bind groups list
        /// </summary>
        private void BindGroupsList()
        {
            // Fetches every distribution list of the organization in one page, using start index 0
            // and page size int.MaxValue. The account type filter is passed as the enum's numeric
            // value in string form.
            var allExchangeGroups = ES.Services.ExchangeServer.GetAccountsPaged(
                PanelRequest.ItemID,
                string.Format("{0}", (int)ExchangeAccountType.DistributionList),
                null,
                null,
                null,
                0,
                int.MaxValue,
                false,
                0,
                false).PageItems;

            var onlineGroups = ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(PanelRequest.ItemID, null, null, null, 0, int.MaxValue).Items;

            // Keeps an Exchange group only if no Exchange Online group has the same display name,
            // compared case-insensitively. For example, "Sales" is hidden when "SALES" already
            // exists online. With no online groups, every Exchange group is listed. DataBind
            // enumerates the query.
            this.gvDistributionListsImport.DataSource = allExchangeGroups.Where(
                pg => onlineGroups.All(og => !og.DisplayName.Equals(pg.DisplayName, StringComparison.InvariantCultureIgnoreCase)));
            this.gvDistributionListsImport.DataBind();
        }

        #endregion

        #region Events

        /// <summary>
        /// Handles the Click event of the btnModalImportGroups control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected void btnModalImportGroups_Click(object sender, EventArgs e)
        {
            // Stops before any service call when a validator on the page failed, and no event is
            // raised.
            if (!Page.IsValid)
            {
                return;
            }

            var selectedAccounts = this.GetGridViewAccounts(SelectedState.Selected);

            // An empty selection is reported as a warning and never reaches the service.
            if (!selectedAccounts.Any())
            {
                // Because of the null-conditional invoke, nothing is reported when no handler is
                // attached.
                this.ImportFinished?.Invoke(
                        this,
                        new MessageEventArgs
                        {
                            Message = "No one group was selected.",
                            Type = MessageBoxType.Warning
                        });

                return;
            }

            try
            {
                // Each account sent has only AccountName (from the row's data key) and DisplayName
                // (from the row's literal) filled.
                ES.Services.ExchangeOnline.ImportDistributionGroupsFromExchange(PanelRequest.ItemID, selectedAccounts.ToArray());
                this.ImportFinished?.Invoke(
                        this,
                        new MessageEventArgs
                        {
                            Message = "EXCHANGEONLINE_IMPORT_EXCHANGE_GROUPS",
                            Type = MessageBoxType.Information
                        });
            }
            catch (Exception ex)
            {
                // Only text wrapped in triple parentheses is shown, with "(((" turned into "[" and
                // ")))" into "];&nbsp;". The match is greedy within a line, so "x (((A))) (((B)))"
                // gives one match that becomes "[A];&nbsp; [B];&nbsp;". With no match the whole
                // message is used.
                var matches = Regex.Matches(ex.Message, @"\(\(\(.*\)\)\)");
                string formattedException = String.Empty;

                foreach (Match item in matches)
                {
                    formattedException += item.Value.Replace("(((", "[").Replace(")))", "];&nbsp;");
                }

                this.ImportFinished?.Invoke(
                        this,
                        new MessageEventArgs
                        {
                            Message = !string.IsNullOrEmpty(formattedException) ? formattedException : ex.Message,
                            Type = MessageBoxType.Error
                        });
            }
        }
        #endregion

        #region Additional Methods

        /// <summary>
        /// Gets the grid view accounts.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>Grid view accounts</returns>
        private List<ExchangeAccount> GetGridViewAccounts(SelectedState state)
        {
            var accounts = new List<ExchangeAccount>();

            // Row index i is also the index into DataKeys, so the two stay paired. Rows without a
            // chkSelect checkbox are skipped entirely.
            for (var i = 0; i < this.gvDistributionListsImport.Rows.Count; i++)
            {
                var row = this.gvDistributionListsImport.Rows[i];
                var chkBox = (CheckBox)row.FindControl("chkSelect");

                if (chkBox != null)
                {
                    var acc = new ExchangeAccount
                    {
                        AccountName = (string)this.gvDistributionListsImport.DataKeys[i][0],
                        DisplayName = ((Literal)row.FindControl("litDisplayName")).Text
                    };

                    // All takes every row that has a checkbox, Selected takes only checked ones
                    // and Unselected only unchecked ones. Any other state adds nothing.
                    if (state == SelectedState.All || (state == SelectedState.Selected && chkBox.Checked) || (state == SelectedState.Unselected && !chkBox.Checked))
                    {
                        accounts.Add(acc);
                    }
                }
            }
            return accounts;
        }

        #endregion
    }

    #endregion
}
