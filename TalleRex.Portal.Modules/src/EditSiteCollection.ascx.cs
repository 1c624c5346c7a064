/*
 * Lets a user create a SharePoint Online site collection or, when the request carries a nonzero
 * SiteCollectionID, view one, change only its storage quotas or delete it. On the first load
 * Page_Load reads the organization's Office 365 settings, picks add or view mode and calls
 * BindItem. BindItem fills the locale and owner lists, sets the storage validators from the
 * organization's available usage and, through SetStorageQuotas and GetReservedDiskStorageSpace,
 * works out how much storage is still free. The Update button runs SaveItem, which adds a new
 * collection or updates quotas, and Delete runs DeleteItem; a successful save or delete returns to
 * the site collections list. The lazily loaded item field is shared by the SiteCollection
 * property, BindItem, SaveItem and DeleteItem.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Portal;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal
{
    public class SharePointOnlinrEditSiteCollection : TalleRexModuleBase
    {
        /// <summary>
        /// Path segment placed between the tenant host name and the collection name, both when a
        /// new collection's URL is built and when duplicates are checked.
        /// </summary>
        private const string siteWord = "/sites/";
        /// <summary>
        /// Cache for the SiteCollection property; SaveItem overwrites it with the new collection it
        /// builds before adding.
        /// </summary>
        private SharePointOnlineSiteCollection item;
        /// <summary>
        /// Tenant administrator login from the organization's Office 365 settings. It is set only
        /// on the first load, where BindItem uses it to preselect the matching owner, so it is null
        /// on postbacks.
        /// </summary>
        private string tenantAdmin;

        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Image Image1;
        protected Localize locTitle;
        protected SimpleMessageBox localMessageBox;
        protected HtmlGenericControl tblEditItem;
        protected HtmlGenericControl rowUrl;
        protected Label lblSiteCollectionUrl;
        protected TextBox txtHostName;
        protected TextBox siteCollection;
        protected RequiredFieldValidator valRequireHostName;
        protected RegularExpressionValidator valRequireCorrectHostName;
        protected Label lblSiteCollectionOwner;
        protected BootstrapDropDownList ddlCompanyAdmins;
        protected Label lblSiteCollectionLocaleID;
        protected BootstrapDropDownList ddlLocaleID;
        protected Label lblMaxStorage;
        protected TextBox maxStorage;
        protected RangeValidator maxStorageValidator;
        protected Label lblWarningStorage;
        protected QuotaEditor warningStorage;
        protected Label lblTitle;
        protected TextBox txtTitle;
        protected RequiredFieldValidator valRequireTitle;
        protected HtmlGenericControl tblViewItem;
        protected Label lblSiteCollectionUrl2;
        protected HyperLink lnkUrl;
        protected Label lblSiteCollectionOwner2;
        protected Literal litSiteCollectionOwner;
        protected Label lblSiteCollectionLocaleID2;
        protected Literal litLocaleID;
        protected Label lblMaxStorageView;
        protected TextBox editMaxStorage;
        protected RangeValidator editMaxStorageBValidator;
        protected Label lblWarningStorageView;
        protected QuotaEditor editWarningStorage;
        protected Label lblTitle2;
        protected Literal litTitle;
        protected ValidationSummary valSum;
        protected SimpleButton btnUpdate;
        protected SimpleButton btnCancel;
        protected SimpleButton btnDelete;

        /// <summary>
        /// Fetches the collection from the enterprise server once per request and caches it in
        /// item. When SiteCollectionId is 0 no call is made and the result is null, which the rest
        /// of the code treats as add mode.
        /// </summary>
        private SharePointOnlineSiteCollection SiteCollection
        {
            get
            {
                if (item == null && SiteCollectionId != 0)
                    item = ES.Services.SharePointOnline.GetSharePointOnlineSiteCollection(PanelRequest.ItemID, SiteCollectionId);

                return item;
            }
        }

        private int OrganizationId
        {
            get { return PanelRequest.ItemID; }
        }

        /// <summary>
        /// Read from the SiteCollectionID request value; 0 means a new collection is being added.
        /// </summary>
        private int SiteCollectionId
        {
            get { return PanelRequest.GetInt("SiteCollectionID"); }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // All setup runs only on the first request; on postbacks the controls keep their
            // values from view state and the button handlers do the work.
            if (IsPostBack)
            {
                return;
            }

            warningStorage.UnlimitedText = GetLocalizedString("WarningUnlimitedValue");
            editWarningStorage.UnlimitedText = GetLocalizedString("WarningUnlimitedValue");

            var organizationSettings = ES.Services.Organizations.GetOrganizationO365Settings(OrganizationId);
            // The host name shown in front of the new collection name is derived by the helper
            // from the tenant admin user name.
            txtHostName.Text = SharePointOnlineSiteCollectionsHelper.GetSharepointOnlineUrl(organizationSettings.Username);
            tenantAdmin = organizationSettings.Username;

            // Add mode shows the edit table and hides Delete; view mode shows the read-only table,
            // where only the quota fields can be edited.
            var addNewItem = SiteCollectionId == 0;
            tblEditItem.Visible = addNewItem;
            tblViewItem.Visible = !addNewItem;

            btnDelete.Visible = !addNewItem;
            btnUpdate.Text = addNewItem ? GetLocalizedString("Text.Add") : GetLocalizedString("Text.Update");
            btnUpdate.OnClientClick = addNewItem ? GetLocalizedString("btnCreate.OnClientClick") : GetLocalizedString("btnUpdate.OnClientClick");

            BindItem();
        }

        /// <summary>
        /// Fills both tables and the validators on the first load. stepCounter is raised before
        /// each risky step and passed to the error message in the catch block, so a failure report
        /// shows how far binding got; for example, 3 means loading the company administrators
        /// failed.
        /// </summary>
        private void BindItem()
        {
            var stepCounter = 0;
            try
            {
                if (!IsPostBack)
                {
                    var siteCollection = SiteCollection;

                    // An id that no longer resolves to a collection sends the user back to the
                    // browse page instead of binding an empty view.
                    if (SiteCollectionId != 0)
                    {
                        if (siteCollection != null)
                        {
                            // The package id is kept in view state: the stored collection's
                            // package when viewing, the current space's package when adding.
                            this.ViewState["PackageId"] = siteCollection.PackageId;
                        }
                        else
                        {
                            RedirectToBrowsePage();
                        }
                    }
                    else
                    {
                        this.ViewState["PackageId"] = PanelSecurity.PackageId;
                    }

                    // locale ID

                    #region Languages

                    stepCounter = 2;
                    List<CultureInfo> cultures = new List<CultureInfo>();

                    // Each language id supported by the tenant becomes a CultureInfo without user
                    // overrides, so the dropdown lists standard culture data.
                    foreach (int lcid in ES.Services.SharePointOnline.GetSharePointOnlineSupportedLanguages(PanelRequest.ItemID))
                        cultures.Add(new CultureInfo(lcid, false));

                    ddlLocaleID.DataSource = cultures;
                    ddlLocaleID.DataBind();

                    #endregion

                    // company admins
                    stepCounter = 3;
                    SpoUser[] admins = ES.Services.SharePointOnline.GetCompanyAdministrators(PanelRequest.ItemID);

                    // Without any administrator there is no owner to choose, so binding stops with
                    // an error and the rest of the form stays unbound.
                    if (admins == null || admins.Length == 0)
                    {
                        localMessageBox.ShowErrorMessage("HOSTEDSHAREPOINT_ADD_SITECOLLECTION");
                        return;
                    }
                    
                    stepCounter = 4;
                    SpoUser spoUser = admins.First();
                    // A single administrator whose login and display name are both empty counts as
                    // none found. A warning is shown, DisableAddControls is set and binding stops
                    // before the owner list, validators and quotas are filled.
                    if (admins.Length == 1 && string.IsNullOrEmpty(spoUser.LoginName) && string.IsNullOrEmpty(spoUser.DisplayName))
                    {
                        localMessageBox.ShowWarningMessage("SHAREPOINT_ONLINE_ADMIN_NOT_FOUND", new object[] { });
                        DisableAddControls = true;
                        DisableFormControls(btnUpdate, btnCancel);
                        return;
                    }

                    stepCounter = 5;
                    ddlCompanyAdmins.DataSource = admins;
                    ddlCompanyAdmins.DataBind();

                    stepCounter = 51;
                    // The first administrator is selected by default. If one has a login equal to
                    // the tenant admin, ignoring case, that one is selected instead; entries with
                    // a null login are skipped by the match.
                    var currentAdmin = admins.FirstOrDefault(u => u.LoginName != null && u.LoginName.Equals(tenantAdmin, StringComparison.InvariantCultureIgnoreCase));
                    stepCounter = 52;
                    ddlCompanyAdmins.SelectedValue = admins.First().LoginName;

                    if (currentAdmin != null)
                    {
                        stepCounter = 53;
                        ddlCompanyAdmins.SelectedValue = currentAdmin.LoginName;
                    }

                    stepCounter = 54;

                    // available is the storage the organization can still give out; it sets the
                    // validator ranges here and is passed to SetStorageQuotas below.
                    var available = ES.Services.SharePointOnline.GetAvailableUsage(PanelRequest.ItemID);
                    if (siteCollection != null)
                    {
                        stepCounter = 6;
                        // Rounded to an integer because the range validator takes its bounds as
                        // strings.
                        editMaxStorageBValidator.MaximumValue = Convert.ToInt32(available)
                                                                    .ToString();
                        stepCounter = 7;
                        // The minimum is the collection's current maximum unless that exceeds what
                        // is available, in which case it drops to 0 so the range stays valid.
                        // Example: available 500 and a current maximum of 200 give a range of 200
                        // to 500; a current maximum of 800 gives 0 to 500.
                        var minStorage = siteCollection.MaxSiteStorage > available ? 0 : siteCollection.MaxSiteStorage;
                        stepCounter = 8;
                        editMaxStorageBValidator.MinimumValue = minStorage.ToString();
                        stepCounter = 9;
                        editMaxStorageBValidator.ErrorMessage = string.Format(GetLocalizedString("WarningUsedMaxStorage"),
                                                                              minStorage.ToString(),
                                                                              editMaxStorageBValidator.MaximumValue);

                        // view settings
                        stepCounter = 10;
                        lnkUrl.Text = siteCollection.Url;
                        lnkUrl.NavigateUrl = siteCollection.Url;
                        litSiteCollectionOwner.Text = siteCollection.OwnerName;
                        litLocaleID.Text = new CultureInfo(Convert.ToInt32(siteCollection.LocaleId), false).DisplayName;
                        litTitle.Text = siteCollection.Title;

                        // edit settings
                        editMaxStorage.Text = siteCollection.MaxSiteStorage.ToString();
                        // A stored warning size of 0 is shown as -1, the same value
                        // SetStorageQuotas passes through as having no limit.
                        editWarningStorage.QuotaValue = siteCollection.WarningStorage == 0 ? -1 : (int)siteCollection.WarningStorage;
                    }
                    else
                    {
                        stepCounter = 11;
                        // In add mode only the upper bound is set, and the message shows 0 as the
                        // lower bound.
                        maxStorageValidator.MaximumValue = Convert.ToInt32(available).ToString();
                        stepCounter = 12;
                        maxStorageValidator.ErrorMessage = string.Format(GetLocalizedString("WarningUsedMaxStorage"),
                                                                         "0",
                                                                         maxStorageValidator.MaximumValue);
                    }
                    stepCounter = 13;
                    // Uses the item field, which the SiteCollection read above filled when viewing
                    // and which is still null when adding. As a result, the collection's own
                    // allowance is added back only for an existing collection.
                    if (!SetStorageQuotas(available, item))
                    {
                        localMessageBox.ShowWarningMessage("SHAREPOINT_ONLINE_STORAGE_REACHED_MAX", new object[] { });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure shows the error together with the step reached.
                localMessageBox.ShowErrorMessage("SHAREPOINT_ONLINE_GETTING_SITE_COLLECTIONS", ex, stepCounter);
                DisableFormControls(btnUpdate, btnCancel);
            }
        }

        /// <summary>
        /// Turns the organization's available storage into the amount a site may still use, then
        /// applies it to both warning editors and to the Update button. A value of -1 passes
        /// through unchanged. Otherwise the space already used by all sites is subtracted, floored
        /// at 0, and when editing, the collection's own maximum is added back. Example: 1000
        /// available, 300 used and a collection maximum of 100 give 700 + 100 = 800; with 1200 used
        /// the result is 0 + 100 = 100. The method returns false and disables Update only when the
        /// result is 0.
        /// </summary>
        private bool SetStorageQuotas(double quotaValue, SharePointOnlineSiteCollection collection)
        {
            if (quotaValue != -1)
            {
                var freeStorage = GetReservedDiskStorageSpace();
                if (freeStorage > quotaValue)
                {
                    quotaValue = 0;
                }
                else
                {
                    quotaValue -= freeStorage;
                }

                if (collection != null)
                {
                    quotaValue += (int)collection.MaxSiteStorage;
                }
            }

            // Rounded to the nearest integer for the quota editors.
            var maxValue = Convert.ToInt32(quotaValue);

            warningStorage.QuotaValue = maxValue;
            editWarningStorage.ParentQuotaValue = maxValue;

            btnUpdate.Enabled = quotaValue != 0;

            return btnUpdate.Enabled;
        }

        /// <summary>
        /// Total disk space of the organization's sites, summed from the per-site figures the
        /// enterprise server reports.
        /// </summary>
        private double GetReservedDiskStorageSpace()
        {
            ES.Services.SharePointOnline.GetAllSharePointOnlineSiteCollections(PanelRequest.ItemID);
            int errorCode;
            var sitesDiskSpace = ES.Services.SharePointOnline.GetSharePointOnlineSitesDiskSpace(PanelRequest.ItemID, out errorCode);

            return sitesDiskSpace.Sum(d => d.DiskSpace);
        }

        private void SaveItem()
        {
            // Validators must pass before anything is sent; an out-of-range storage value stops
            // the save here.
            if (!Page.IsValid)
                return;

            if (SiteCollectionId == 0)
            {
                // A new collection needs an owner; an empty selection, as when the owner list was
                // never bound, stops the save.
                if (string.IsNullOrEmpty(ddlCompanyAdmins.SelectedValue))
                {
                    localMessageBox.ShowWarningMessage("HOSTEDSHAREPOINT_NO_USERS");
                    return;
                }

                try
                {
                    item = new SharePointOnlineSiteCollection();

                    // Loads every collection whose name matches "%" followed by the entered name,
                    // in a single page of up to Int32.MaxValue rows, to look for a URL clash.
                    var sitesList = ES.Services.SharePointOnline.GetSharePointOnlineSiteCollectionsPaged(
                        PanelSecurity.PackageId,
                        OrganizationId,
                        "ItemName", String.Format("%{0}", siteCollection.Text),
                        string.Empty, 0, Int32.MaxValue).SiteCollections;

                    foreach (var site in sitesList)
                    {
                        // Constructing a Uri throws on a malformed stored URL, which ends in the
                        // add error message in the catch block.
                        new Uri(site.Url);
                        // A clash is an existing URL equal, ignoring case, to host + "/sites/" +
                        // the lowercased name; for example, host H and name Sales are compared
                        // against H/sites/sales.
                        if (site.Url.Equals(string.Format("{0}{1}", txtHostName.Text, siteWord + siteCollection.Text.ToLower()), StringComparison.InvariantCultureIgnoreCase))
                        {
                            localMessageBox.ShowWarningMessage("HOSTEDSHAREPOINT_DOMAIN_IN_USE");
                            return;
                        }
                    }

                    // The new collection's name, and below it its URL, is the lowercased host and
                    // name joined by the sites segment.
                    item.Name = txtHostName.Text.ToLower() + siteWord + siteCollection.Text.ToLower();

                    int maxStorageSettings = 0;
                    // An empty maximum leaves 0, while text that is not an integer stops the save.
                    if (!string.IsNullOrEmpty(maxStorage.Text) && !int.TryParse(maxStorage.Text, out maxStorageSettings))
                    {
                        localMessageBox.ShowErrorMessage("SHAREPOINT_ONLINE_MAX_STORAGE_QUOTAS");
                        return;
                    }
                    // The warning size may not exceed the maximum; this is checked only when a
                    // positive maximum was entered.
                    if (warningStorage.QuotaValue > maxStorageSettings && maxStorageSettings > 0)
                    {
                        localMessageBox.ShowErrorMessage("SHAREPOINT_ONLINE_STORAGE_QUOTAS_WARNING_MAIL");
                        return;
                    }

                    item.MaxSiteStorage = maxStorageSettings;
                    item.WarningStorage = warningStorage.QuotaValue;
                    item.OrganizationId = OrganizationId;
                    item.Id = SiteCollectionId;
                    item.PackageId = PanelSecurity.PackageId;
                    var organization = ES.Services.Organizations.GetOrganizationO365Settings(OrganizationId);
                    // The locale dropdown value is parsed as an unsigned language id; a
                    // non-numeric value throws into the catch block.
                    item.LocaleId = uint.Parse(ddlLocaleID.SelectedValue);
                    // The selected administrator login serves as owner login, e-mail and name
                    // alike.
                    item.OwnerLogin = item.OwnerEmail =
                        item.OwnerName = ddlCompanyAdmins.SelectedValue;
                    item.Title = txtTitle.Text;
                    item.Url = item.Name;
                    int result = ES.Services.SharePointOnline.AddSharePointOnlineSiteCollection(PanelRequest.ItemID, item);
                    
                    // A negative result is a service error code shown to the user, and the page
                    // stays open so the input can be corrected.
                    if (result < 0)
                    {
                        localMessageBox.ShowResultMessage(result);
                        return;
                    }

                }
                catch (Exception ex)
                {
                    localMessageBox.ShowErrorMessage("HOSTEDSHAREPOINT_ADD_SITECOLLECTION", ex);
                    return;
                }
            }
            else
            {
                var available = ES.Services.SharePointOnline.GetAvailableUsage(PanelRequest.ItemID);
                int maxSiteStorageValue;
                // In view mode only the two quotas are saved: the maximum must be an integer, and
                // the warning size must not exceed it.
                if (!int.TryParse(editMaxStorage.Text, out maxSiteStorageValue))
                {
                    localMessageBox.ShowErrorMessage("SHAREPOINT_ONLINE_STORAGE_QUOTAS");
                    return;
                }

                if (editWarningStorage.QuotaValue > maxSiteStorageValue)
                {
                    localMessageBox.ShowErrorMessage("SHAREPOINT_ONLINE_STORAGE_QUOTAS_WARNING_MAIL");
                    return;
                }
                try
                {
                    // Quota changes go straight to the enterprise server, and any exception is
                    // shown as one generic update error.
                    ES.Services.SharePointOnline.UpdateQuotas(PanelRequest.ItemID, SiteCollectionId, maxSiteStorageValue,
                        editWarningStorage.QuotaValue);
                }
                catch
                {
                    localMessageBox.ShowErrorMessage("SHAREPOINT_ONLINE_UNPDATE_STORAGE");
                    return;
                }
            }
            // Reached only after a successful add or update.
            RedirectToSiteCollectionsList();
        }

        private void DeleteItem()
        {
            try
            {
                // The SiteCollection property loads the collection again on this request, since
                // the cache does not survive the postback.
                var result = ES.Services.SharePointOnline.RemoveSharePointOnlineSiteCollection(PanelRequest.ItemID, SiteCollection);
                if (result < 0)
                {
                    // A negative result is reported with the fixed code -1 rather than the
                    // returned value.
                    ShowResultMessage(-1);
                    return;
                }
            }
            catch (Exception ex)
            {
                localMessageBox.ShowErrorMessage("HOSTEDSHAREPOINT_DELETE_SITECOLLECTION", ex);
                return;
            }
            RedirectToSiteCollectionsList();
        }

        #region Event Handlers

        /// <summary>
        /// Marks a data source exception as handled after showing it, so the page does not fail.
        /// </summary>
        protected void odsAccountsPaged_Selected(object sender, ObjectDataSourceStatusEventArgs e)
        {
            if (e.Exception != null)
            {
                localMessageBox.ShowErrorMessage("ORGANIZATION_GET_USERS", e.Exception);
                e.ExceptionHandled = true;
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToSiteCollectionsList();
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            DeleteItem();
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            SaveItem();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Returns to the site collections list of the current space, keeping the organization item
        /// id in the URL.
        /// </summary>
        private void RedirectToSiteCollectionsList()
        {
            Response.Redirect(EditUrl("SpaceID",
                                      PanelSecurity.PackageId.ToString(),
                                      "sharepoint_online_sitecollections",
                                      new string[] { "ItemID=" + PanelRequest.ItemID.ToString() }));
        }

        /// <summary>
        /// Reports whether the current space's package has quota 552 with an allocated value that
        /// converts to true; with no package context it returns false.
        /// </summary>
        private bool UseSharedSLL(int packageID)
        {
            PackageContext cntx = ES.Services.Packages.GetPackageContext(PanelSecurity.PackageId);
            if (cntx != null)
            {
                foreach (QuotaValueInfo quota in cntx.QuotasArray)
                {
                    if (quota.QuotaId == 552 && Convert.ToBoolean(quota.QuotaAllocatedValue))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

    }
}
