/*
 * Lets an operator change, add or remove the base Microsoft 365 licenses of the accounts listed in
 * the AccountIds request value, then submits all chosen changes as one background task.
 * BindFormData builds one repeater row per account, with one line per current non-add-on license
 * plus blank add lines. repLicenses_OnItemDataBound fills each line's drop-down with offers that
 * still have quota and that the user does not already hold. Add and delete postbacks capture the
 * form into _licensesInfoOnForm; Page_PreRender then rebinds, restores selections and strips
 * offers already picked on the user's other lines. ApplyChanges turns each line into a
 * pipe-delimited string, and a pending flag in the organization's O365 settings disables
 * submission until it is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.WebPortal.Models;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace TalleRex.Portal.Office365
{
    public partial class ChangeO365UsersLicenses : TalleRexModuleBase
    {
        /// <summary>
        /// Filled on first use by the OrganizationStatistics property, so the cached statistics are
        /// fetched at most once per request however many license lines are bound.
        /// </summary>
        private OrganizationStatistics _organizationStatistics;
        /// <summary>
        /// The user row currently being bound. repUsers_OnItemDataBound sets it just before binding
        /// that row's nested repeater, so every repLicenses_OnItemDataBound call sees the same
        /// user's licenses when it excludes offers the user already holds.
        /// </summary>
        private O365UserLicenses _o365UserLicenses;
        /// <summary>
        /// Snapshot of one user row read back from the form controls. Saved rows are matched to
        /// rebuilt rows by display name, not by account id.
        /// </summary>
        private class UserLicensesInfo
        {
            public int AccountId { get; set; }

            public string UserName { get; set; }

            public List<LicenseInfo> Licenses { get; }

            public UserLicensesInfo()
            {
                Licenses = new List<LicenseInfo>();
            }
        }

        /// <summary>
        /// One license line as read from the form. The old offer id and name are empty on blank add
        /// lines, NewLicenseOfferId is empty when the placeholder is selected, and Remove reflects
        /// the remove checkbox.
        /// </summary>
        private class LicenseInfo
        {
            public string OldLicenseOfferId { get; set; }

            public string OldLicenseName { get; set; }

            public string NewLicenseOfferId { get; set; }

            public bool Remove { get; set; }
        }

        /// <summary>
        /// Null on first load and on ordinary postbacks. The add and delete handlers fill it during
        /// the postback, and its being non-null is what makes Page_PreRender rebuild the rows and
        /// reapply the saved selections.
        /// </summary>
        private List<UserLicensesInfo> _licensesInfoOnForm;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindFormData();
            }
            // Runs on every request, including postbacks, so the button state always follows the
            // server-side pending flag rather than view state.
            ChangeButtonsSettings();
        }

        private void ChangeButtonsSettings()
        {
            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            // While a batch license task is flagged as pending, both submit buttons are disabled,
            // and only btCancelPending is shown so the flag can be cleared.
            btChangeLicenses.Enabled = btChangeLicensesAndExit.Enabled = !settings.BatchAssignOrChangeLicensesPending;
            btCancelPending.Visible = settings.BatchAssignOrChangeLicensesPending;
            btChangeLicenses.ToolTip = settings.BatchAssignOrChangeLicensesPending ? "Change Licenses process Pending" : "";
        }

        private void BindFormData()
        {
            // Expected to be a comma-separated list of integer account ids, such as "12,15". Every
            // segment goes through int.Parse, so an empty segment or non-numeric text throws a
            // FormatException.
            string usersStr = Request["AccountIds"];
            if (string.IsNullOrEmpty(usersStr))
            {
                messageBox.ShowWarningMessage("NO_ONE_O365_USER_WAS_SELECTED");
                btChangeLicenses.Visible = false;
                btChangeLicensesAndExit.Visible = false;
                return;
            }
            // Select is lazy, so the ids are parsed one by one as the loop below consumes them.
            IEnumerable<int> accountIds = usersStr.Split(',').Select(int.Parse);
            var usersInfo = new List<O365UserLicenses>();
            foreach (int accountId in accountIds)
            {
                ExchangeAccount account = ES.Services.ExchangeServer.GetAccount(PanelRequest.ItemID, accountId);
                // Add-on licenses are filtered out here, so only base licenses get a line of their
                // own.
                List<O365UserLicense> licenses = ES.Services.MicrosoftOnline.GetUserO365Licenses(
                                                                        PanelRequest.ItemID, account.AccountId, false, false)
                                                                        .Where(l => !l.IsAddon).ToList();
                // On the first bind, and on any rebind that has no saved form state, each user
                // gets exactly one blank line (empty Name) for adding a license.
                if (_licensesInfoOnForm == null)
                    licenses.Add(new O365UserLicense() { Name = "", AccountId = accountId, ServicePlans = new List<O365LicenseServicePlan>() });
                else
                {
                    UserLicensesInfo userInfo = _licensesInfoOnForm.FirstOrDefault(info => info.UserName == account.DisplayName);
                    if (userInfo != null)
                    {
                        // Adds one blank line per saved add line that had an offer chosen, plus
                        // one fresh blank line. Example: a user with two licenses who picked an
                        // offer on the add line has three saved lines, one of them with a new
                        // offer and no old name. The loop runs twice: the filled add line comes
                        // back and a new empty one follows it. A user with no saved entry gets no
                        // blank line.
                        for (int i = 0; i < userInfo.Licenses.Count(info => !string.IsNullOrEmpty(info.NewLicenseOfferId) && string.IsNullOrEmpty(info.OldLicenseName)) + 1; i++)
                        {
                            licenses.Add(new O365UserLicense() { Name = "", AccountId = accountId, ServicePlans = new List<O365LicenseServicePlan>() });
                        }
                    }
                }
                var info = new O365UserLicenses
                               {
                                   Account = account,
                                   Licenses = licenses
                               };
                usersInfo.Add(info);
            }
            // Binding the outer repeater raises repUsers_OnItemDataBound for each user, which in
            // turn binds that user's license lines.
            repUsers.DataSource = usersInfo;
            repUsers.DataBind();
        }

        private OrganizationStatistics OrganizationStatistics
        {
            get { return _organizationStatistics ?? (_organizationStatistics = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID)); }
        }

        protected void repUsers_OnItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Kept in a field rather than passed along, because the nested handler only receives
            // its own license item.
            _o365UserLicenses = (O365UserLicenses)e.Item.DataItem;
            var repLicenses = (Repeater)e.Item.FindControl("repLicenses");
            repLicenses.DataSource = _o365UserLicenses.Licenses;
            repLicenses.DataBind();
        }

        protected void repLicenses_OnItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            var dataItem = (O365UserLicense)e.Item.DataItem;
            var ctrlChangeLicenceLine = (ChangeLicenseLine)e.Item.FindControl("ctrlChangeLicenseLine");
            // Only blank add lines post back when the selection changes. That postback reaches
            // ctrlChangeLicenseLine_OnLicenseAdded, which captures the form so another blank line
            // is generated; LockScreen runs first on the client.
            ctrlChangeLicenceLine.Licenses.AutoPostBack = string.IsNullOrEmpty(dataItem.Name);
            if (ctrlChangeLicenceLine.Licenses.AutoPostBack)
            {
                ctrlChangeLicenceLine.Licenses.OnClientClick = "return LockScreen();";
            }
            ctrlChangeLicenceLine.LicenseName.Text = dataItem.Name;
            // Existing licenses can be ticked for removal, while add lines instead get a delete
            // button once an offer is selected.
            ctrlChangeLicenceLine.RemoveCheckBox.Visible = !string.IsNullOrEmpty(dataItem.Name);
            ctrlChangeLicenceLine.DeleteNewLicense.Visible = string.IsNullOrEmpty(dataItem.Name) && !string.IsNullOrEmpty(ctrlChangeLicenceLine.Licenses.SelectedValue);
            // The hidden field carries the current offer id back on postback, where it becomes
            // OldLicenseOfferId.
            ctrlChangeLicenceLine.LicenseOfferId.Value = dataItem.OfferId;
            ctrlChangeLicenceLine.ExternalLicenseLabel.Visible = dataItem.IsExternal;
            // Only quotas that are not exhausted are offered. Stripping the "Mos.O." prefix from
            // the quota name gives the offer id used as the option value, and ", seats" is dropped
            // from the display text.
            List<ListItem> offers = OrganizationStatistics.O365Offers.
                                    Where(x=>!x.QuotaExhausted).
                                    Select(z => new ListItem()
                                                    {
                                                        Value = z.QuotaName.Replace("Mos.O.", ""),
                                                        Text = z.QuotaDescription.Replace(", seats", "")
                                                    }).ToList();

            // Makes one GetO365OfferById service call per candidate offer, and this happens for
            // every license line bound.
            offers = RemoveAddonsAndNotAvailable(offers);
            // Removes offers the user already holds, meaning licenses with Id > 0. The held offer
            // ids are lower-cased before comparison, while the option values are compared exactly
            // as they are.
            offers = offers.Where(x => _o365UserLicenses.Licenses.Where(l => l.Id > 0).All(z => z.OfferId.ToLowerInvariant() != x.Value)).ToList();
            var selectDefaultlicense = string.IsNullOrEmpty(dataItem.Name) ? "Select for Add" : "Select for Change";
            // The empty-value placeholder goes at index 0. An empty selection means no change, and
            // ApplyChanges skips such lines unless Remove is ticked.
            offers.Insert(
                0,
                new ListItem()
                    {
                        Value = "",
                        Text = selectDefaultlicense
                    });
            // For an existing license, the list is narrowed to the offers returned by
            // GetOfferReferences for its current offer, so a change can only target those; the
            // placeholder is kept.
            if (!string.IsNullOrEmpty(dataItem.Name))
            {
                IEnumerable<string> offerReferences = ES.Services.MicrosoftOnline.GetOfferReferences(dataItem.OfferId)
                    .Select(o => o.OfferId);
                offers = offers.Where(offer => string.IsNullOrEmpty(offer.Value) || offerReferences.Contains(offer.Value)).ToList();
            }
            // An external license gets its own offer inserted right after the placeholder, because
            // the filtering above can leave it out of the list.
            if (dataItem.IsExternal && !string.IsNullOrEmpty(dataItem.Name))
            {
                offers.Insert(
                1,
                new ListItem()
                {
                    Value = dataItem.OfferId,
                    Text = dataItem.Name
                });
            }
            ctrlChangeLicenceLine.Licenses.DataSource = offers;
            ctrlChangeLicenceLine.Licenses.DataValueField = "Value";
            ctrlChangeLicenceLine.Licenses.DataTextField = "Text";
            ctrlChangeLicenceLine.Licenses.DataBind();
        }

        /// <summary>
        /// Keeps, in their original order, the offers whose offer record is neither an add-on nor
        /// marked as not available for purchase.
        /// </summary>
        private List<ListItem> RemoveAddonsAndNotAvailable(List<ListItem> offers)
        {
            var offersWithoutAddonsAndNotAvailable = new List<ListItem>();
            foreach (var offer in offers)
            {
                O365Offer o365Offer = ES.Services.MicrosoftOnline.GetO365OfferById(offer.Value);
                if (!(o365Offer.IsAddOn || o365Offer.IsNotAvailableForPurchase))
                {
                    offersWithoutAddonsAndNotAvailable.Add(offer);
                }
            }
            return offersWithoutAddonsAndNotAvailable;
        }

        protected void btChangeLicenses_OnClick(object sender, EventArgs e)
        {
            ApplyChanges();
            ChangeButtonsSettings();
        }

        /// <summary>
        /// Returns the task result. A negative value is an error code, which is turned into
        /// localized text; btChangeLicensesAndExit leaves the page only when the result is
        /// positive.
        /// </summary>
        private int ApplyChanges()
        {
            List<UserLicensesInfo> licensesInfoList = GetLicensesInfoFromFormControls();
            var licensesInfoPerUserList = new List<string>();
            foreach (UserLicensesInfo licensesInfo in licensesInfoList)
            {
               // Holds the new offer ids already queued for this user, so an offer picked on two
               // lines is sent once. Remove-only lines add an empty string, but they are never
               // skipped, because the duplicate check applies only to non-empty offer ids.
               var newLicenses  = new HashSet<string>();
               foreach (LicenseInfo info in licensesInfo.Licenses)
                {
                    if (!info.Remove && string.IsNullOrEmpty(info.NewLicenseOfferId))
                        continue;
                    if (!string.IsNullOrEmpty(info.NewLicenseOfferId) && newLicenses.Contains(info.NewLicenseOfferId))
                        continue;
                    newLicenses.Add(info.NewLicenseOfferId);
                    // Each change has the format "ItemID|AccountId|OldOfferId|NewOfferId|Remove".
                    // Example: item 7, account 12, old offer "A", no new offer and removal ticked
                    // gives "7|12|A||True", since the bool formats as True or False.
                    string accountLicenseChange = string.Format("{0}|", PanelRequest.ItemID)
                                                  + string.Format("{0}|", licensesInfo.AccountId)
                                                  + info.OldLicenseOfferId + "|"
                                                  + info.NewLicenseOfferId + "|"
                                                  + string.Format("{0}", info.Remove);
                    licensesInfoPerUserList.Add(accountLicenseChange);
                }
            }
            // A single call submits the changes for every selected user.
            int results = ES.Services.MicrosoftOnline.RunChangeO365LicensesTask(
                PanelRequest.ItemID, licensesInfoPerUserList.ToArray(),
                PanelSecurity.SelectedUser);
            if (results < 0)
            {
                MessageBoxType messageType;
                string errorMessage = PortalUtils.GetSharedLocalizedString("TalleRex", results, out messageType);
                messageBox.ShowErrorMessage("MOS_CHANE_O365_LICENSES_TASK", null, errorMessage);
            }
            else
            {
                messageBox.ShowSuccessMessage("MOS_CHANE_O365_LICENSES_TASK");
            }
            return results;
        }

        protected void ctrlChangeLicenseLine_OnLicenseAdded(object sender, EventArgs e)
        {
            _licensesInfoOnForm = GetLicensesInfoFromFormControls();
        }

        protected void ctrlChangeLicenseLine_OnDeleteNewLicenseClick(object sender, EventArgs e)
        {
            // Climbs five parents from the delete button to the user's repeater item, and two
            // parents to reach ddlLicenses. Both paths depend on how ChangeLicenseLine and the
            // repeaters are nested in the markup.
            var repeaterItem = ((Control)sender).Parent.Parent.Parent.Parent.Parent;
            var ddlLicenses = (BootstrapDropDownList)((Control)sender).Parent.Parent.FindControl("ddlLicenses");
            string newLicenseValue = ddlLicenses.SelectedValue;
            string userName = ((Literal)repeaterItem.FindControl("litUserName")).Text;
            _licensesInfoOnForm = GetLicensesInfoFromFormControls();
            UserLicensesInfo userLicensesInfo = _licensesInfoOnForm.FirstOrDefault(
                info => info.UserName == userName);
            if (userLicensesInfo != null)
            {
                // Removes the first saved line whose new offer matches. If no line matches,
                // Remove(null) returns false and the list is left as it was.
                LicenseInfo newLicenseInfo = userLicensesInfo.Licenses.FirstOrDefault(info => info.NewLicenseOfferId == newLicenseValue);
                userLicensesInfo.Licenses.Remove(newLicenseInfo);
            }
        }

        /// <summary>
        /// Reads the current selections back into UserLicensesInfo objects. The lines keep their
        /// on-screen order, and SetFormControlsValuesFromLicensesInfo relies on that order when it
        /// restores them by index.
        /// </summary>
        private List<UserLicensesInfo> GetLicensesInfoFromFormControls()
        {
            var licensesInfo = new List<UserLicensesInfo>();
            // Walks Controls rather than Items, so it may visit items that lack these child
            // controls. The null checks skip such items, and an entry is added only for items that
            // contain repLicenses.
            foreach (RepeaterItem repUserItem in ((Repeater)FindControl("repUsers")).Controls)
            {
                UserLicensesInfo licenseInfo = null;
                var litUserName = (Literal)repUserItem.FindControl("litUserName");
                var hdAccountId = (HiddenField)repUserItem.FindControl("hdAccountId");
                if (litUserName != null)
                {
                    licenseInfo = new UserLicensesInfo
                                      {
                                          UserName = litUserName.Text,
                                          AccountId = int.Parse(hdAccountId.Value)
                                      };
                }
                var repLicenses = (Repeater)repUserItem.FindControl("repLicenses");
                if (repLicenses != null)
                {
                    foreach (var licenseItem in repLicenses.Controls)
                    {
                        var ctrlChangeLicenseLine = (ChangeLicenseLine)((RepeaterItem)licenseItem).FindControl("ctrlChangeLicenseLine");
                        if (ctrlChangeLicenseLine != null)
                        {
                            var licenseInfoItem = new LicenseInfo
                            {
                                OldLicenseOfferId = ctrlChangeLicenseLine.LicenseOfferId.Value,
                                OldLicenseName = ctrlChangeLicenseLine.LicenseName.Text,
                                NewLicenseOfferId = ctrlChangeLicenseLine.Licenses.SelectedValue,
                                Remove = ctrlChangeLicenseLine.RemoveCheckBox.Checked
                            };
                            licenseInfo?.Licenses.Add(licenseInfoItem);
                        }
                    }
                    licensesInfo.Add(licenseInfo);
                }

            }
            return licensesInfo;
        }

        /// <summary>
        /// Runs after the postback event handlers, so form state captured by the add or delete
        /// handler is applied now. The rows are rebuilt with the right number of blank lines, the
        /// saved selections are restored, and then duplicate offers are pruned. The pruning step
        /// runs on every request.
        /// </summary>
        private void Page_PreRender(object sender, EventArgs e)
        {
            if (_licensesInfoOnForm != null)
            {
                // BindFormData reads _licensesInfoOnForm to decide how many blank add lines each
                // user gets.
                BindFormData();
                SetFormControlsValuesFromLicensesInfo();
            }
            RemoveRedundantLicensesFromControls();
        }

        private void SetFormControlsValuesFromLicensesInfo()
        {
            foreach (RepeaterItem repUserItem in ((Repeater)FindControl("repUsers")).Controls)
            {
                UserLicensesInfo userLicensesInfo = null;
                var userLabel = (Literal)repUserItem.FindControl("litUserName");
                if (userLabel != null)
                {
                    userLicensesInfo = _licensesInfoOnForm.FirstOrDefault(info => info.UserName == userLabel.Text);
                }
                var repLicenses = (Repeater)repUserItem.FindControl("repLicenses");
                if (repLicenses != null)
                    foreach (RepeaterItem licenseItem in repLicenses.Controls)
                    {
                        var ctrlChangeLicenseLine = (ChangeLicenseLine)licenseItem.FindControl("ctrlChangeLicenseLine");
                        if (ctrlChangeLicenseLine != null && userLicensesInfo != null)
                        {
                            // Restores values by position, so the nth line takes the nth saved
                            // entry. After a delete, the saved list is one shorter, and the lines
                            // after the deleted one move up one place.
                            int index = repLicenses.Controls.IndexOf(licenseItem);
                            if (index < userLicensesInfo.Licenses.Count)
                            {
                                LicenseInfo licenseInfo = userLicensesInfo.Licenses[index];
                                // The flag is raised only around the programmatic selection and
                                // cleared straight afterwards, so the two assignments must stay
                                // paired.
                                ctrlChangeLicenseLine.DisableOnChangeEvent = true;
                                // The saved value must exist among the rebuilt options, because
                                // setting a SelectedValue that is not in a bound list throws
                                // ArgumentOutOfRangeException.
                                ctrlChangeLicenseLine.Licenses.SelectedValue = licenseInfo.NewLicenseOfferId;
                                ctrlChangeLicenseLine.RemoveCheckBox.Checked = licenseInfo.Remove;
                                ctrlChangeLicenseLine.DisableOnChangeEvent = false;
                                ctrlChangeLicenseLine.DeleteNewLicense.Visible =
                                    !string.IsNullOrEmpty(licenseInfo.NewLicenseOfferId)
                                    && string.IsNullOrEmpty(ctrlChangeLicenseLine.LicenseName.Text);
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// For each user, removes the offers chosen on that user's lines from the drop-downs of the
        /// user's other lines. Selections accumulate line by line, and every pass rescans all
        /// lines. Example: line A has X selected, line B has Y and line C is blank. Afterwards A
        /// loses Y, B loses X, and C loses both.
        /// </summary>
        private void RemoveRedundantLicensesFromControls()
        {
            var preselectedLicensesByUser = new Dictionary<string, List<string>>();
            foreach (RepeaterItem repUserItem in ((Repeater)FindControl("repUsers")).Controls)
            {
                // The display name is the key, and the list is recreated for each row, so two rows
                // with the same name share one key.
                string upn = ((Literal)repUserItem.FindControl("litUserName")).Text;
                preselectedLicensesByUser[upn] = new List<string>();

                var repLicenses = (Repeater)repUserItem.FindControl("repLicenses");
                if (repLicenses != null)
                {
                    foreach (var licenseItem in repLicenses.Controls)
                    {
                        var ctrlChangeLicenseLineCurr = (ChangeLicenseLine)((RepeaterItem)licenseItem).FindControl("ctrlChangeLicenseLine");
                        if (ctrlChangeLicenseLineCurr != null)
                        {
                            string preselectedLicense = ctrlChangeLicenseLineCurr.Licenses.SelectedValue;
                            if (!string.IsNullOrEmpty(preselectedLicense))
                            {
                                preselectedLicensesByUser[upn].Add(preselectedLicense);
                            }
                            foreach (var item in repLicenses.Controls)
                            {
                                var ctrlChangeLicenseLine = (ChangeLicenseLine)((RepeaterItem)item).FindControl("ctrlChangeLicenseLine");
                                if (ctrlChangeLicenseLine != null)
                                    foreach (string selectedLicense in preselectedLicensesByUser[upn])
                                    {
                                        // A line's own selection is never removed from its own
                                        // list, so the value it shows stays valid.
                                        if (ctrlChangeLicenseLine.Licenses.SelectedValue != selectedLicense)
                                        {
                                            ListItem duplicatedLicenseForRemove = ctrlChangeLicenseLine.Licenses.Items.FindByValue(selectedLicense);
                                            if (duplicatedLicenseForRemove != null)
                                            {
                                                ctrlChangeLicenseLine.Licenses.Items.Remove(duplicatedLicenseForRemove);
                                            }
                                        }
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redirects to the organization's users view, passing the current item id and space id;
        /// mid must be an integer or int.Parse throws.
        /// </summary>
        protected void btCancelChangingLicenses_OnClick(object sender, EventArgs e)
        {
            string url = EditUrlStat(Request["pid"], int.Parse(Request["mid"]), "ItemID", PanelRequest.ItemID.ToString(), "users",
                "SpaceID=" + PanelRequest.SpaceID);
            Response.Redirect(url);
        }

        protected void btChangeLicensesAndExit_OnClick(object sender, EventArgs e)
        {
            int result = ApplyChanges();
            // A zero or negative result keeps the user on the page, so the message set by
            // ApplyChanges stays visible.
            if (result > 0)
                btCancelChangingLicenses_OnClick(sender, e);
            ChangeButtonsSettings();
        }

        protected void btCancelPending_OnClick(object sender, EventArgs e)
        {
            // Reads the settings, clears only the pending flag and writes them back, which
            // re-enables the submit buttons.
            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            settings.BatchAssignOrChangeLicensesPending = false;
            ES.Services.Organizations.UpdateOrganizationO365Settings(PanelRequest.ItemID, settings);
            ChangeButtonsSettings();
        }

    }
}
