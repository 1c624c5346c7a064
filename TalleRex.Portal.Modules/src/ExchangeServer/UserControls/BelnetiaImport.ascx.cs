/*
 * Lets the user pick GSM sites offered for import into the current package from a grid and imports
 * them through the Belnetia service, reporting the outcome through ImportFinished. Page_Load hides
 * the control when the service disallows import, and binds the grid only on the first request, so
 * row checkboxes keep their posted state for the click handler. btnModalImport_Click collects the
 * checked rows' keys, resolves them to full site objects, calls the import and raises
 * ImportFinished with a warning, error or information message; a failed page validation raises no
 * event.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.Belnetia;
using TalleRex.WebPortal.Helpers;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class BelnetiaImport : TalleRexControlBase
    {
        public event MessageEventHandler ImportFinished;

        /// <summary>
        /// Gets or sets the GridView Control Id
        /// </summary>
        [IDReferenceProperty]
        [TypeConverter(typeof(ControlIDConverter))]
        public string GridControlId { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Evaluated on every request, postbacks included, so the control is hidden whenever
            // the service disallows import for the package; the rest of Page_Load still runs.
            Visible = ES.Services.Belnetia.ImportBelnetiaSitesAllowed(PanelSecurity.PackageId);

            // Reset on each request so an error flag from an earlier failed validation is not
            // carried into later responses.
            hdUpdateError.Value = "";

            // Rebinding on postback would replace the rows before the click handler runs and lose
            // the user's checkbox selections.
            if (!Page.IsPostBack)
            {
                LoadImportDialog();
            }
        }

        private void LoadImportDialog()
        {
            var sites = ES.Services.Belnetia.GetBelnetiaGSMSitesForImport(PanelSecurity.PackageId);

            // DataKeys are read back by row index in GetGridViewAccounts, so their order follows
            // this SiteName sort.
            gvImport.DataSource = sites.OrderBy(x => x.SiteName);
            gvImport.DataBind();
        }

        protected void btnModalImport_Click(object sender, EventArgs e)
        {
            // Only the hidden field is flagged here; no ImportFinished event is raised for invalid
            // input.
            if (!Page.IsValid)
            {
                // fail silently for now
                hdUpdateError.Value = "error";
                return;
            }

            hdUpdateError.Value = "";

            var sites = GetGridViewAccounts(SelectedState.Selected);
            if (!sites.Any())
            {
                ImportFinished?.Invoke(this, new MessageEventArgs
                {
                    Message = $"Site was not selected.",
                    Type = MessageBoxType.Warning
                });
                return;
            }

            int importResult;
            try
            {
                // A negative result is treated as an error code; zero or positive counts as
                // success and falls through to the information message.
                importResult = ES.Services.Belnetia.ImportBelnetiaSites(PanelSecurity.PackageId, sites.ToArray());

                if (importResult < 0)
                {
                    var messageBoxType = default(WebPortal.Models.MessageBoxType);
                    // The type filled in by the lookup is ignored; the event always reports Error.
                    var message = PortalUtils.GetSharedLocalizedString("TalleRex", importResult, ref messageBoxType);
                    ImportFinished?.Invoke(this, new MessageEventArgs
                    {
                        Message = message,
                        Type = MessageBoxType.Error
                    });

                    return;
                }
            }
            catch (Exception ex)
            {
                // Service exceptions are not rethrown; they reach subscribers as an error message
                // carrying the exception.
                ImportFinished?.Invoke(this, new MessageEventArgs
                {
                    Message = "BELNETIA_IMPORT",
                    Exception = ex,
                    Type = MessageBoxType.Error
                });

                return;
            }

            ImportFinished?.Invoke(this, new MessageEventArgs
            {
                Message = "BELNETIA_IMPORT",
                Type = MessageBoxType.Information
            });
        }

        /// <summary>
        /// Collects SiteIds from rows matching the state, then fetches all package sites and keeps
        /// those whose SiteId was collected, in the service's order. Example: checked keys C and A
        /// with the service returning A, B, C gives A, C; a key the service no longer returns is
        /// dropped.
        /// </summary>
        private System.Collections.Generic.List<GsmSite> GetGridViewAccounts(SelectedState state)
        {
            var siteIds = new System.Collections.Generic.List<string>();
            for (var i = 0; i < gvImport.Rows.Count; i++)
            {
                // Rows without a chkSelect control are skipped for every state, including All.
                CheckBox chkSelect = (CheckBox)gvImport.Rows[i].FindControl("chkSelect");

                if (chkSelect != null)
                {
                    var siteId = (string)gvImport.DataKeys[i][0];

                    //Importing only selected or unselected depends on "SelectState"
                    if (state == SelectedState.All
                        || (state == SelectedState.Selected && chkSelect.Checked)
                        || (state == SelectedState.Unselected && !chkSelect.Checked))
                    {
                        siteIds.Add(siteId);
                    }
                }
            }

            return ES.Services.Belnetia.GetAllBelnetiaGSMSites(PanelSecurity.PackageId)
                .Where(x => siteIds.Any(n => n == x.SiteId))
                .ToList();
        }

    }
}
