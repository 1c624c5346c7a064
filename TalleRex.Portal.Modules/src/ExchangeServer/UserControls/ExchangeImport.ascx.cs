/*
 * Lets an administrator pick directory entries of the kind given by ImportType from a grid and
 * import them into the organization. Outcomes are reported through the ImportFinished event rather
 * than shown here. Page_Load hides the whole control when the user's MigrationPolicy setting is
 * off, and shows the location and service level rows according to the import type. It reloads the
 * dialog data only on a postback whose event argument is "import_data_from_ad". LoadImportDialog
 * fills the grid and the OU drop-down from the enterprise server, and btnModalImport_Click sends
 * the ticked entries, with the chosen location and service level, to ImportDirectoryEntries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal.Models;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class ExchangeImport : TalleRexControlBase
    {
        protected TalleRex.Portal.SkinControls.SimpleButton updateModal;
        protected TalleRex.Portal.SkinControls.SimpleButton btnImportFromAD;
        protected System.Web.UI.WebControls.HiddenField hdUpdateError;
        protected System.Web.UI.WebControls.Localize headerImportUsers;
        protected System.Web.UI.HtmlControls.HtmlGenericControl locationPanel;
        protected System.Web.UI.WebControls.Localize locLocation;
        protected LocationSelector locationSelector;
        protected System.Web.UI.WebControls.Localize locOuFilter;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlOuFilter;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ServiceLevelRow;
        protected System.Web.UI.WebControls.Localize locServiceLevel;
        protected ServiceLevelSelector serviceLevelSelector;
        protected System.Web.UI.WebControls.RequiredFieldValidator reqServiceLevels;
        protected System.Web.UI.WebControls.GridView gvImport;
        protected TalleRex.Portal.SkinControls.SimpleButton btnModalImport;
        protected TalleRex.Portal.SkinControls.SimpleButton btnModalCancel;

        /// <summary>
        /// Text of the first drop-down entry; LoadImportDialog treats a filter equal to this text
        /// like an empty filter and shows every entry.
        /// </summary>
        private string AllOuLocalized => GetSharedLocalizedString("OuFilter.All");
        /// <summary>
        /// Raised once per import attempt with a warning, error or information message; the host
        /// decides how to display it.
        /// </summary>
        public event MessageEventHandler ImportFinished;

        /// <summary>
        /// Chooses which entries are fetched and which optional rows Page_Load shows; it is read on
        /// every load, so the host must set it before Page_Load runs.
        /// </summary>
        public DirectoryEntryForImportFilter ImportType { get; set; }

        /// <summary>
        /// ID of a grid among the parent's controls that RefershPage rebinds; an empty value makes
        /// RefershPage do nothing.
        /// </summary>
        [System.Web.UI.IDReferenceProperty]
        [System.ComponentModel.TypeConverter(typeof(System.Web.UI.WebControls.ControlIDConverter))]
        public string GridControlId { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var us = ES.Services.Users.GetUserSettings(PanelSecurity.SelectedUserId, "ExchangePolicy");

            // True is passed as the fallback, so the control stays visible unless the setting
            // turns it off.
            Visible = Utils.ParseBool(us["MigrationPolicy"], true);

            //Location row
            locationPanel.Visible = locationSelector.IsLocationAllowed &&
                                    (ImportType == DirectoryEntryForImportFilter.Users ||
                                     ImportType == DirectoryEntryForImportFilter.RdsUsers ||
                                     ImportType == DirectoryEntryForImportFilter.Mailboxes);

            //hide service level row if it is disabled or if it isn't users import
            ServiceLevelRow.Visible = serviceLevelSelector.IsServiceLevelRequired && ImportType == DirectoryEntryForImportFilter.Users;

            // Only administrators get the data load; other roles keep the control but lose the
            // import button.
            if (PanelSecurity.EffectiveUser.Role == UserRole.Administrator)
            {
                // refresh acccounts list
                if (Request["__EVENTARGUMENT"] == "import_data_from_ad")
                {
                    // The null-conditional covers the first open, when the drop-down has no
                    // selected item yet; a null filter makes LoadImportDialog build the OU list.
                    LoadImportDialog(ddlOuFilter.SelectedItem?.ToString());
                    locationSelector.BindLocations();
                    serviceLevelSelector.BindServiceLevels();
                }
            }
            else
            {
                btnImportFromAD.Visible = false;
            }

            // Page_Load runs before the click handler, so an "error" set by btnModalImport_Click
            // is the value rendered, and the next request clears it.
            hdUpdateError.Value = "";
        }

        /// <summary>
        /// With a concrete OU it narrows the fetched entries to that OU and leaves the drop-down
        /// untouched; with null, empty or the "all" text it keeps every entry and rebuilds the
        /// drop-down from the OUs found. The entries are fetched from the server on each call.
        /// </summary>
        private void LoadImportDialog(string ouFilter = null)
        {
            var accounts = ES.Services.Organizations.GetAllDirectoryEntriesForImport(PanelRequest.ItemID, ImportType);
            if (!string.IsNullOrEmpty(ouFilter) && ouFilter != AllOuLocalized)
            {
                // Compared against the slash form from GetCorrectOuPath, the same text the
                // drop-down items hold.
                accounts = accounts.Where(e => GetCorrectOuPath(e.Path) == ouFilter).ToArray();
            }
            else
            {
                // Entries whose path has no OU part give "", which becomes an empty item in the
                // list.
                var ouList = accounts.Select(u => GetCorrectOuPath(u.Path)).Distinct().OrderBy(e => e).ToArray();
                ddlOuFilter.Items.Clear();
                // Union puts the "all" entry first and drops any duplicate of it.
                ddlOuFilter.Items.AddRange(new[] { AllOuLocalized }.Union(ouList).Select(n => new System.Web.UI.WebControls.ListItem(n)).ToArray());
            }

            gvImport.DataSource = accounts;
            gvImport.DataBind();
        }

        /// <summary>
        /// Turns a distinguished name into a top-down OU path: "CN=Ann,OU=Sales,OU=Europe,DC=corp"
        /// keeps the OU parts, reverses them and gives "Europe/Sales". A null path gives "". The
        /// split is a plain comma split and the "OU=" match is case-sensitive.
        /// </summary>
        private static string GetCorrectOuPath(string incorrectPath)
        {
            if (incorrectPath == null)
            {
                return "";
            }

            var reverse = incorrectPath.Split(',').Where(s => s.StartsWith("OU=")).Select(s => s.Substring("OU=".Length)).Reverse();
            var array = reverse.ToArray();
            return string.Join("/", array);
        }

        protected void btnModalImport_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                hdUpdateError.Value = "error";
                return;
            }

            hdUpdateError.Value = "";

            // Only ticked rows count; an empty selection raises a warning and skips the server
            // call.
            var selection = GetGridViewAccounts(SelectedState.Selected);
            if (!selection.Any())
            {
                {
                    ImportFinished?.Invoke(this, new MessageEventArgs()
                    {
                        Message = "No one User was selected.",
                        Type = MessageBoxType.Warning
                    });
                }
                return;
            }

            try
            {
                // A negative result is an error code mapped to a shared localized message; zero or
                // above counts as success.
                var result = ES.Services.Organizations.ImportDirectoryEntries(PanelRequest.ItemID, selection.ToArray(), locationSelector.LocationIdInt, serviceLevelSelector.ServiceLevelIdInt);

                MessageBoxType messagetype;
                if (result < 0)
                {
                    var message = PortalUtils.GetSharedLocalizedString("TalleRex", result, out messagetype);
                    ImportFinished?.Invoke(this, new MessageEventArgs()
                    {
                        Message = message,
                        Type = MessageBoxType.Error
                    });

                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported with the resource key and the exception attached instead
                // of reaching the page.
                ImportFinished?.Invoke(this, new MessageEventArgs()
                {
                    Message = "ORGANIZATION_EXCHANGE_IMPORT",
                    Exception = ex,
                    Type = MessageBoxType.Error
                });

                return;
            }

            ImportFinished?.Invoke(this, new MessageEventArgs()
            {
                Message = "ORGANIZATION_EXCHANGE_IMPORT",
                Type = MessageBoxType.Information
            });
        }

        /// <summary>
        /// Collects the account name held as the first data key of each row whose "chkSelect" box
        /// matches state, skipping rows without that checkbox. It then fetches the entries again
        /// and keeps those whose AccountName is in the list, so the grid's first data key must be
        /// the account name, and an entry no longer returned by the server is left out.
        /// </summary>
        private List<DirectoryEntryForImport> GetGridViewAccounts(SelectedState state)
        {
            var accountNames = new List<string>();
            for (int i = 0; i < gvImport.Rows.Count; i++)
            {
                var checkbox = (System.Web.UI.WebControls.CheckBox)gvImport.Rows[i].FindControl("chkSelect");
                if (checkbox != null)
                {
                    var name = (string)gvImport.DataKeys[i][0];
                    if (state == SelectedState.All ||
                        (state == SelectedState.Selected && checkbox.Checked) ||
                        (state == SelectedState.Unselected && !checkbox.Checked))
                    {
                        accountNames.Add(name);
                    }
                }
            }

            return ES.Services.Organizations.GetAllDirectoryEntriesForImport(PanelRequest.ItemID, ImportType)
                .Where(u => accountNames.Any(n => n == u.AccountName)).ToList();
        }

        private void RefershPage()
        {
            if (string.IsNullOrEmpty(GridControlId))
            {
                return;
            }
            // The cast assumes the ID resolves to a GridView inside Parent.
            var gridView = (System.Web.UI.WebControls.GridView)Parent.FindControl(GridControlId);
            gridView.DataBind();
        }

        protected void ddlOuFilter_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing a concrete OU keeps the current drop-down items; choosing the "all" entry
            // rebuilds them.
            LoadImportDialog(ddlOuFilter.SelectedItem.ToString());
        }
    }
}
