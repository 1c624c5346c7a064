/*
 * Code-behind for a panel page that sets whether an organization domain is linked to Office 365
 * and guides it through verification. Page_Load sets two flags that every handler reads: whether
 * the space has the MicrosoftOnlineServices group, and whether the O365 domain quota is used up.
 * On first load it tries automatic verification and then binds the dropdown and status. Changing
 * the dropdown only decides which of the apply and verify buttons is shown. The apply handler
 * adds, retypes or removes the O365 domain through the enterprise server, and while verification
 * DNS data is not ready a timer re-runs the binding.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Common;
using TalleRex.Providers.DNS;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Portal.ExchangeServer
{
    public partial class ExchangeDomainEditO365Settings : TalleRexModuleBase
    {
        /// <summary>
        /// Only All is used here; it is cast to int as the state filter of the paged user query in
        /// the apply handler.
        /// </summary>
        protected enum SelectedState
        {
            All,
            Selected,
            Unselected
        }

        /// <summary>
        /// Both flags are recomputed on every Page_Load, which runs before postback event handlers,
        /// so the handlers always see current values.
        /// </summary>
        private bool _mosEnabled;
        private bool _quotaIsExhausted;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The script toggles every enabled checkbox under the box's fourth ancestor element,
            // skipping the box itself and boxes already in the target state.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("SelectAllCheckboxes"))
            {
                string script = @"    function SelectAllCheckboxes(box)
                {
		            var state = box.checked;
                    var elm = box.parentElement.parentElement.parentElement.parentElement.getElementsByTagName(""INPUT"");
                    for(i = 0; i < elm.length; i++)
                        if(elm[i].type == ""checkbox"" && elm[i].id != box.id && elm[i].checked != state && !elm[i].disabled)
		                    elm[i].checked = state;
                }";

                Page.ClientScript.RegisterClientScriptBlock(typeof(ExchangeDomainEditO365Settings), "SelectAllCheckboxes", script, true);
            }

            var context = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            _mosEnabled = context.Groups.ContainsKey("MicrosoftOnlineServices");

            var domain = ES.Services.Organizations.GetOrganizationDomain(PanelRequest.ItemID, PanelRequest.DomainID);
            var stats = PackagesHelper.GetCachedOrgStatistics(PanelRequest.ItemID);
            // An allocation of -1 skips the check. Otherwise, for example, 5 allocated and 5 used
            // gives 0 <= 0, so the quota counts as exhausted. That applies only while this domain
            // is still None, so a domain already linked can still be edited.
            _quotaIsExhausted = _mosEnabled && stats.AllocatedO365Domains != -1
                                && stats.AllocatedO365Domains - stats.O365Domains <= 0
                                && domain.MosDomainType == MosDomainTypes.None;

            var isOrgMapped = MosHelper.IsO365SettingsSetUp(PanelRequest.ItemID);

            if (!IsPostBack)
            {
                if (!domain.MosIsVerified)
                {
                    // After a successful auto-verification the domain is fetched again, so the
                    // binding below sees the updated MosIsVerified value.
                    if (TryAutoVerifyDomain())
                    {
                        domain = ES.Services.Organizations.GetOrganizationDomain(PanelRequest.ItemID, PanelRequest.DomainID);
                    }
                    BindDomainVerificationSettings(domain);
                }
                else if (context.Groups.ContainsKey(ResourceGroups.Dns))
                {
                    var zoneItemId = ES.Services.Servers.GetDomain(PanelRequest.DomainID).ZoneItemId;
                }

                BindSettings(domain);

                // The warning and disabling run after BindSettings, so they override the button
                // and dropdown state the binding just set.
                if (!isOrgMapped)
                {
                    wspMessageBox.ShowWarningMessage("MOS_ORGANIZATION_IS_NOT_MAPPED_TO_O365");
                    DisableO365Controls();
                }
            }
        }

        private bool TryAutoVerifyDomain()
        {
            var respons = ES.Services.MicrosoftOnline.AutoVerifyO365Domain(PanelRequest.ItemID, PanelRequest.DomainID);
            if (respons.IsSuccess)
            {
                wspMessageBox.ShowSuccessMessage("MOS_O365_DOMAIN_SUCCESSFULLY_VERIFIED");
            }
            return respons.IsSuccess;
        }

        /// <summary>
        /// The apply button stays visible but inert, the verify button is hidden, and the dropdown
        /// is locked.
        /// </summary>
        private void DisableO365Controls()
        {
            btnApplyO365Settings.Enabled = false;
            btnApplyO365Settings.Visible = true;
            btnVerifyO365Domain.Visible = false;
            ddlMosDomainTypes.Enabled = false;
        }

        private void BindSettings(OrganizationDomainName domain)
        {
            litDomainName.Text = domain.DomainName;

            // The domain name is shown even without the MicrosoftOnlineServices group; only the
            // O365 section is skipped.
            if (!_mosEnabled)
                return;

            InitMosSection(domain);
        }

        private void InitMosSection(OrganizationDomainName domain)
        {
            if (_quotaIsExhausted)
            {
                wspMessageBox.ShowResultMessage(-3108);
            }
            // With the quota used up, the dropdown is locked, so a domain still at None cannot be
            // switched to O365.
            ddlMosDomainTypes.Enabled = !_quotaIsExhausted;

            ddlMosDomainTypes.Items.Clear();

            // Item values are the enum names, which the handlers turn back into MosDomainTypes
            // with Enum.Parse.
            ListItem li = new ListItem(GetSharedLocalizedString("MosDomainTypes." + MosDomainTypes.None.ToString()), Enum.GetName(typeof(MosDomainTypes), MosDomainTypes.None));
            ddlMosDomainTypes.Items.Add(li);

            li = new ListItem(GetSharedLocalizedString("MosDomainTypes." + MosDomainTypes.O365.ToString()), Enum.GetName(typeof(MosDomainTypes), MosDomainTypes.O365));
            ddlMosDomainTypes.Items.Add(li);

            ddlMosDomainTypes.SelectedValue = domain.MosDomainType.ToString();
            // The change handler is called directly to set the initial button state for the saved
            // type; it ignores its arguments, so nulls are fine.
            ddlMosDomainTypes_Changed(null, null);

            if (domain.MosDomainType != MosDomainTypes.None)
            {
                verifyStatusBlock.Visible = true;
                lblVerifyStatus.Text = domain.MosIsVerified ? GetSharedLocalizedString("MosDomainStatus.Verified") : GetSharedLocalizedString("MosDomainStatus.NotVerified");
            }
        }

        /// <summary>
        /// A true result means there is nothing left to wait for, and verifyTimer_Tick stops
        /// polling on it. False means the verification DNS data is not available yet.
        /// </summary>
        private bool BindDomainVerificationSettings(OrganizationDomainName domain)
        {
            if (domain.MosDomainType == MosDomainTypes.None || domain.MosIsVerified)
            {
                return true;
            }

            o365DomainVerification.Visible = true;

            var response = ES.Services.MicrosoftOnline.GetO365DomainVerificationDns(domain.ItemId, domain.DomainId);

            // With no DNS data yet, the "not loaded" notice and the polling timer are shown or
            // enabled only while the O365 domain status is false; the verify button follows that
            // status.
            if (response == null)
            {
                var o365DomainInfo = ES.Services.MicrosoftOnline.GetO365Domain(domain.ItemId, domain.DomainId);

                btnVerifyO365Domain.Enabled = o365DomainInfo.Status;

                o365DomainVerification.Visible = false;
                o365DomainVerificationNotLoaded.Visible = !o365DomainInfo.Status;
                verifyTimer.Enabled = !o365DomainInfo.Status;

                return false;
            }
            else
            {
                var wspDomain = ES.Services.Servers.GetDomain(domain.DomainId);

                verifyTimer.Enabled = false;
                // The manual TXT record instructions appear only when the panel domain has no DNS
                // zone item (ZoneItemId 0).
                o365DomainVerification.Visible = wspDomain.ZoneItemId == 0;
                o365DomainVerificationNotLoaded.Visible = false;
                btnVerifyO365Domain.Enabled = true;

                // The TXT value is shown with the "MS=" prefix added in front of the returned
                // value.
                lblTxtValue.Text = "MS=" + response.Value;
                lblTtl.Text = response.Ttl;
            }
            return true;
        }

        private DnsRecord GetNetDnsRecord(string recordName, DnsRecordType recordType)
        {
            // The record lookup for this domain is tried first, and the Office 365 service record
            // is used only when it returns null.
            return ES.Services.Servers.GetDomainDnsRecord(PanelRequest.DomainID, recordName, recordType)
                   ??
                   ES.Services.MicrosoftOnline.GetOffice365DomainDnsRecord(recordName, recordType);
        }

        protected void btnVerifyO365Domain_OnClick(object sender, EventArgs e)
        {
            var domain = ES.Services.Organizations.GetOrganizationDomain(PanelRequest.ItemID, PanelRequest.DomainID);
            var wspDomain = ES.Services.Servers.GetDomain(domain.DomainId);
            if (domain.MosDomainType == MosDomainTypes.None)
            {
                wspMessageBox.ShowErrorMessage("DOMAIN_IS_NOT_O365");
                btnVerifyO365Domain.Enabled = false;
                return;
            }

            // A domain with a DNS zone item is tried with auto-verification first.
            // Response.Redirect with one argument ends the response, so the manual verification
            // below runs only when that attempt fails.
            if (wspDomain.ZoneItemId > 0)
            {
                if (TryAutoVerifyDomain())
                {
                    Response.Redirect(Request.RawUrl);
                }
            }

            var result = ES.Services.MicrosoftOnline.VerifyO365Domain(domain.ItemId, domain.DomainId);

            wspMessageBox.ShowMessage(result, "DOMAIN_O365_VERIFICATION");

            if (result.IsSuccess)
            {
                Response.Redirect(Request.RawUrl);
            }
        }

        protected void btnApplyO365Settings_OnClick(object sender, EventArgs e)
        {
            if(!_mosEnabled)
                return;

            // The selected value is an enum name written by InitMosSection, so the parse matches a
            // MosDomainTypes member.
            var type = (MosDomainTypes)Enum.Parse(typeof(MosDomainTypes), ddlMosDomainTypes.SelectedValue);
            var domain = ES.Services.Organizations.GetOrganizationDomain(PanelRequest.ItemID, PanelRequest.DomainID);
            var context = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);

            // Re-applying the saved type does nothing.
            if (domain.MosDomainType == type) return;

            if (type == MosDomainTypes.None)
            {
                var users = ES.Services.Organizations.GetOrganizationUsersPaged(PanelRequest.ItemID, null, null,
                        null, 0, int.MaxValue, -1, (int)SelectedState.All, null, "").PageUsers
                        .Where(o => o.IsO365Account && o.UserPrincipalName.EndsWith(domain.DomainName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                if (users.Any())
                {
                    wspMessageBox.ShowErrorMessage("MOS_O365_DOMAIN_IS_IN_USE");
                    return;
                }
                var result = ES.Services.MicrosoftOnline.RemoveO365Domain(PanelRequest.ItemID, PanelRequest.DomainID);
                wspMessageBox.ShowMessage(result, "MOS_REMOVE_O365_DOMAIN");
                if (result.IsSuccess)
                {
                    verifyStatusBlock.Visible = false;
                }
                return;
            }

            var domainInfo = ES.Services.MicrosoftOnline.GetO365Domain(PanelRequest.ItemID, PanelRequest.DomainID);

            // A domain not yet known to the O365 service is added first, and only after a
            // successful add is its type changed.
            if (domainInfo == null)
            {
                var result = ES.Services.MicrosoftOnline.AddO365Domain(PanelRequest.ItemID, PanelRequest.DomainID);
                if (!result.IsSuccess)
                {
                    wspMessageBox.ShowMessage(result, "MOS_ADD_O365_DOMAIN");
                    return;
                }
            }
            var commonResult = ES.Services.MicrosoftOnline.ChangeO365DomainType(PanelRequest.ItemID, PanelRequest.DomainID, type);

            if (!commonResult.IsSuccess)
            {
                wspMessageBox.ShowMessage(commonResult, "MOS_CHANGE_O365_DOMAIN_TYPE");
                return;
            }

            // Reloading runs Page_Load again as a first load, so the verification and status
            // sections are bound for the new type.
            Response.Redirect(Request.RawUrl);
        }

        protected void ddlMosDomainTypes_Changed(object sender, EventArgs e)
        {
            if(!_mosEnabled)
                return;

            var domain = ES.Services.Organizations.GetOrganizationDomain(PanelRequest.ItemID, PanelRequest.DomainID);
            var type = (MosDomainTypes)Enum.Parse(typeof(MosDomainTypes), ddlMosDomainTypes.SelectedValue);
            // Apply is enabled only when the selection differs from the saved type and the quota
            // is not exhausted.
            btnApplyO365Settings.Enabled = domain.MosDomainType != type && !_quotaIsExhausted;
            // Verify shows only when the saved type is selected, is not None, is unverified, and
            // the quota is not exhausted. The apply button takes the opposite visibility, so
            // exactly one of the two is visible.
            btnVerifyO365Domain.Visible = domain.MosDomainType == type && domain.MosDomainType != MosDomainTypes.None && !domain.MosIsVerified && !_quotaIsExhausted;
            btnApplyO365Settings.Visible = !btnVerifyO365Domain.Visible;
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            if(!_mosEnabled)
                return;

            Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), GetParentCtrlKey(), "ItemID=" + PanelRequest.ItemID.ToString()));
        }

        private string GetParentCtrlKey()
        {
            var context = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            // The parent control key is "domains" when the mailbox quota check passes, otherwise
            // "org_domains".
            return Utils.CheckQouta(Quotas.EXCHANGE2007_MAILBOXES, context) ? "domains" : "org_domains";
        }

        protected void verifyTimer_Tick(object sender, EventArgs e)
        {
            var domain = ES.Services.Organizations.GetOrganizationDomain(PanelRequest.ItemID, PanelRequest.DomainID);
            // Each tick re-reads the domain and rebinds; polling stops once the binding reports
            // nothing left to wait for.
            if (BindDomainVerificationSettings(domain))
            {
                wspMessageBox.HideMessage();
                verifyTimer.Enabled = false;
            }
        }
    }
}
