/*
 * Lets an operator switch service plans on or off in the main, non-add-on Office 365 licenses of
 * several accounts, and submits only the licenses that changed as one batch task. On first load
 * the comma-separated AccountIds value is parsed, each account's licenses fetched, and three
 * nested repeaters for users, licenses and service plans bound from that data. On submit the
 * repeaters are walked back: each plan row's new checkbox is compared with its old one, and every
 * license with a difference is encoded as a pipe-separated string into _actionsData, which goes to
 * RunChangeO365ServicePlansTask in one call. The organization's BatchAssignOrChangeLicensesPending
 * flag decides whether the submit buttons are enabled and the cancel-pending button shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Providers;
using TalleRex.WebPortal;
using TalleRex.Providers.HostedSolution;
using System.Web.UI.WebControls;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Portal.Office365
{
    public partial class ChangeO365UsersServicePlans : TalleRexModuleBase
    {
        /// <summary>
        /// Action strings gathered by PrepareDataForProcessing for one submit; a new page instance
        /// is created per request, so the list starts empty on each postback.
        /// </summary>
        private readonly List<string> _actionsData = new List<string>();
        /// <summary>
        /// Set for each user row during binding so that row's nested license repeater can be bound
        /// from it.
        /// </summary>
        private O365UserLicenses _o365UserLicenses;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the repeater rows, and the checkbox states
            // posted back in them, intact for the click handlers that read them.
            if (IsPostBack)
                return;

            BindFormData();
            ChangeButtonsSettings();
        }

        private void ChangeButtonsSettings()
        {
            var orgSettings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            // While a batch is pending both submit buttons are disabled and the cancel-pending
            // button is shown instead; the tooltip explains the disabled state and is cleared
            // otherwise.
            btChangeLicenses.Enabled = btChangeLicensesAndExit.Enabled = !orgSettings.BatchAssignOrChangeLicensesPending;
            btCancelPending.Visible = orgSettings.BatchAssignOrChangeLicensesPending;
            btChangeLicenses.ToolTip = orgSettings.BatchAssignOrChangeLicensesPending ? "Change Licenses Service Plans process Pending" : "";
            btChangeLicensesAndExit.ToolTip = orgSettings.BatchAssignOrChangeLicensesPending ? "Change Licenses Service Plans process Pending" : "";
        }

        private void BindFormData()
        {
            var accountIds = Request["AccountIds"];
            // Without any account ids there is nothing to edit, so a warning is shown and both
            // submit buttons are hidden.
            if (String.IsNullOrEmpty(accountIds))
            {
                messageBox.ShowWarningMessage("NO_ONE_O365_USER_WAS_SELECTED");
                btChangeLicenses.Visible = false;
                btChangeLicensesAndExit.Visible = false;
                return;
            }

            // For example "12,15" yields accounts 12 and 15; a non-numeric entry makes int.Parse
            // throw, and since the sequence is lazy the throw happens inside the loop below.
            var accountIdsList = accountIds.Split(',').Select(int.Parse);
            var dataSource = new List<O365UserLicenses>();
            foreach (var accountId in accountIdsList)
            {
                var userAccount = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, accountId);
                var licenses = ES.Services.MicrosoftOnline.GetUserO365Licenses(PanelRequest.ItemID, userAccount.AccountId, true, false);
                // Only licenses with IsAddon false are kept, so add-ons never get a row and are
                // never submitted.
                var mainLicenses = licenses.Where(l => l.IsAddon == false).ToList();
                var userLicense = new O365UserLicenses
                {
                    Account = userAccount,
                    Licenses = mainLicenses
                };
                dataSource.Add(userLicense);
            }
            repUsers.DataSource = dataSource;
            repUsers.DataBind();
        }

        protected void repUsers_OnItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            _o365UserLicenses = (O365UserLicenses)e.Item.DataItem;
            var repLicenses = ((Repeater)e.Item.FindControl("repLicenses"));
            repLicenses.DataSource = _o365UserLicenses.Licenses;
            repLicenses.DataBind();
        }

        protected void repLicenses_OnItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            var userLicense = (O365UserLicense)e.Item.DataItem;
            var repServicePlans = ((Repeater)e.Item.FindControl("repServicePlans"));
            repServicePlans.DataSource = userLicense.ServicePlans;
            repServicePlans.DataBind();
        }        

        protected void btChangeLicenses_OnClick(object sender, EventArgs e)
        {            
            ApplyChanges();
            ChangeButtonsSettings();
        }

        protected void btChangeLicensesAndExit_OnClick(object sender, EventArgs e)
        {
            // A negative code means the task failed; the form is rebound from server data, which
            // discards the unsaved checkbox edits, and the user stays on the page. Otherwise the
            // cancel handler is reused to redirect back.
            if (ApplyChanges() < 0)
            {
                BindFormData();
                return;
            }
            btCancelChangingLicenses_OnClick(sender, e);
        }

        private int ApplyChanges()
        {
            PrepareDataForProcessing();
            // All collected actions go in one call; when nothing changed the array is empty.
            var retCode = ES.Services.MicrosoftOnline.RunChangeO365ServicePlansTask(PanelRequest.ItemID, _actionsData.ToArray());
            if (retCode < 0)
            {
                // The negative return code itself is the key for the shared localized error text.
                var localizedError = GetSharedLocalizedString("TalleRex", retCode);
                messageBox.ShowErrorMessage("MOS_CHANE_O365_LICENSES_TASK", null, localizedError);
            }
            else
            {
                messageBox.ShowSuccessMessage("MOS_CHANE_O365_LICENSES_TASK");
            }
            return retCode;
        }

        private void Page_PreRender(object sender, EventArgs e)
        {
        }

        protected void btCancelChangingLicenses_OnClick(object sender, EventArgs e)
        {
            // Builds the return link from the pid and mid query values; a missing or non-numeric
            // mid makes int.Parse throw.
            var returnUrl = EditUrlStat(Request["pid"], int.Parse(Request["mid"]), "ItemID",
                                        PanelRequest.ItemID.ToString(), "users", "SpaceID=" + PanelRequest.SpaceID);
            Response.Redirect(returnUrl);
        }

        protected string GetServicePlanLocalizedName(string servicePlanName)
        {
            // Falls back to the raw plan name when no shared string exists under MosServicePlan
            // plus the name.
            var localizedName = GetSharedLocalizedString("MosServicePlan." + servicePlanName);
            if (String.IsNullOrEmpty(localizedName))
                return servicePlanName;
            return localizedName;
        }

        private void PrepareDataForProcessing()
        {
            var repUsers = (Repeater)FindControl("repUsers");
            foreach (RepeaterItem ri in repUsers.Items)
            {
                var accountId = ((HiddenField)ri.FindControl("hdAccountId")).Value;
                var repLicenses = (Repeater)ri.FindControl("repLicenses");
                GetLicensesFromControls(PanelRequest.ItemID, int.Parse(accountId), repLicenses);
            }
        }

        /// <summary>
        /// The itemId and accountId parameters are what go into the action string; the
        /// O365UserLicense object itself takes its ids from PanelRequest.
        /// </summary>
        private void GetLicensesFromControls(int itemId, int accountId, Repeater repLicenses)
        {
            for (int i = 0; i < repLicenses.Items.Count; i++)
            {
                var licenseRow = repLicenses.Items[i];
                var license = new O365UserLicense
                {
                    OfferId = ((HiddenField)licenseRow.FindControl("hidOfferId")).Value,
                    SkuId = new Guid(((HiddenField)licenseRow.FindControl("hdnSkuId")).Value),
                    ItemId = PanelRequest.ItemID,
                    AccountId = PanelRequest.AccountID,
                };
                var repServicePlans = ((Repeater)licenseRow.FindControl("repServicePlans"));
                license.ServicePlans = GetServicePlansIfChanged(repServicePlans);                
                // A null result means no plan of this license changed, so the license adds no
                // action.
                if (license.ServicePlans != null)
                {
                    // With itemId 5, accountId 12, offer "A", SKU guid G and plans P1 on and P2
                    // off, the result is 5|12|A|G|P1:True|P2:False, since bool formats as True or
                    // False. Every plan of the license is appended, unchanged ones included.
                    var changeActionString = String.Format("{0}|{1}|{2}|{3}", itemId, accountId, license.OfferId, license.SkuId);
                    foreach (var servicePlan in license.ServicePlans)
                    {
                        changeActionString += string.Format("|{0}:{1}", servicePlan.ServicePlanId, servicePlan.IsInUse);
                    }
                    _actionsData.Add(changeActionString);
                }
            }
        }

        /// <summary>
        /// Returns the full list of plan rows for a license as soon as any new checkbox differs
        /// from its old counterpart, and null when none differ or the repeater has no rows.
        /// </summary>
        private List<O365LicenseServicePlan> GetServicePlansIfChanged(Repeater dvServicePlans)
        {
            var servicePlans = new List<O365LicenseServicePlan>();
            bool isChanged = false;
            for (int i = 0; i < dvServicePlans.Items.Count; i++)
            {
                var spRow = dvServicePlans.Items[i];
                var servicePlan = new O365LicenseServicePlan
                {
                    ServicePlanId = new Guid(((HiddenField)spRow.FindControl("hdnServicePlanIdNew")).Value),
                    ServicePlanName = ((HiddenField)spRow.FindControl("hdnServicePlanNameNew")).Value,
                    IsInUse = ((CheckBox)spRow.FindControl("chkServicePlanNew")).Checked
                };
                var oldIsInUse = ((CheckBox)spRow.FindControl("chkServicePlan")).Checked;
                // The |= keeps the flag true once any row differs, while later rows are still read
                // and added.
                isChanged |= (servicePlan.IsInUse != oldIsInUse);
                servicePlans.Add(servicePlan);
            }

            if (!isChanged)
                return null;
            return servicePlans;
        }

        protected void btCancelPending_OnClick(object sender, EventArgs e)
        {
            var orgSettings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            // Only the stored flag is reset; the buttons are then refreshed from a fresh read of
            // the settings.
            orgSettings.BatchAssignOrChangeLicensesPending = false;
            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, orgSettings);
            ChangeButtonsSettings();
        }
    }
}
