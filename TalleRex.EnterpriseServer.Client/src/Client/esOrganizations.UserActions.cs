using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The forms in which the portal's user actions (TalleRex.Portal.Modules UserActions) call esOrganizations: each posts to the action
    /// of its name. TalleRex.EnterpriseServer's actions take no finalStep and no screenConnectAllowed; they are sent and not read.
    /// </summary>
    public partial class esOrganizations
    {
        public void SendResetUserPasswordEmail(int itemId, int accountId, string reason, string mailTo, bool finalStep)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SendResetUserPasswordEmail"), new { itemId, accountId, reason, mailTo, finalStep }));
            if (!response.IsSuccess) throw response.GetException();
        }

        public ResultObject SendResetUserPasswordLinkSms(int itemId, int accountId, string reason, bool finalStep, string phoneTo)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject>(EnviromentHelper.GetUri("esOrganizations/SendResetUserPasswordLinkSms"), new { itemId, accountId, reason, finalStep, phoneTo }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        /// <summary>
        /// The general settings form without the phone extensions and the MFA exclusions: those are read back from the
        /// stored user and handed on unchanged to the full form.
        /// </summary>
        public int SetUserGeneralSettings(int itemId, int accountId, string displayName, string password, string alternateEmail, bool hideAddressBook, bool disabled, bool locked, bool excludeFromIUReport, string firstName, string initials, string lastName, string address, string city, string state, string zip, string country, string jobTitle, string company, string department, string office, string managerAccountName, string businessPhone, string fax, string homePhone, string mobilePhone, string pager, string webPage, string notes, string externalEmail, string subscriberNumber, int levelId, bool isVIP, bool userMustChangePassword, bool passwordNeverExpires, int? organizationLocationId, string twoFactorProvider, bool excludeFromMaichimpSync, bool? screenConnectAllowed, int? deviceProfileOverride, bool autoRenewPassword, bool savePasswordToVault, bool excludeFromUsersWithoutManagerReport)
        {
            var stored = GetUserGeneralSettings(itemId, accountId);
            return SetUserGeneralSettings(itemId, accountId, displayName, password, alternateEmail, hideAddressBook, disabled, locked, excludeFromIUReport, firstName, initials, lastName, address, city, state, zip, country, jobTitle, company, department, office, managerAccountName, businessPhone, fax, homePhone, mobilePhone, stored.Extension1, stored.DirectPhone, stored.Extension2, pager, webPage, notes, externalEmail, subscriberNumber, levelId, isVIP, userMustChangePassword, passwordNeverExpires, organizationLocationId, twoFactorProvider, excludeFromMaichimpSync, deviceProfileOverride, autoRenewPassword, savePasswordToVault, excludeFromUsersWithoutManagerReport, stored.ExcludeFromMFACompliance, stored.ExclusionReasonMFACompliance, stored.ExclusionReasonMFAComplianceUpdatedBy, stored.ExcludeFromMFAEnforcement, stored.ExcludeFromBlockLegacyAuthentication, stored.IgnoreOversizedMailboxCondition);
        }
    }
}
