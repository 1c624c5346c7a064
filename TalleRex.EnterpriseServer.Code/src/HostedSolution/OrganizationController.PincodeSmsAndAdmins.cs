using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using Twilio.Rest.Api.V2010.Account;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>The password reset PIN by text message, and the tenant's Global Administrators.</summary>
public partial class OrganizationController
{
    /// <summary>
    /// Sends the password reset PIN to the user's mobile phone: the SMS body of the organization owner's
    /// password reset PIN template (the letter SendResetUserPasswordPincodeEmail sends), evaluated as
    /// SendUserVerificationPinCodeSms does; without a mobile phone nothing is sent.
    /// </summary>
    public void SendResetUserPasswordPincodeSms(OrganizationUser user, string pincode, string ip)
    {
        if (string.IsNullOrEmpty(user?.MobilePhone))
        {
            _taskManager.WriteWarning("The password reset PIN was not sent: the user has no mobile phone.");
            return;
        }

        var org = GetOrganization(user.ItemId);
        var owner = org == null ? null : _packageController.Value.GetPackageOwner(org.PackageId);
        if (owner == null)
            return;

        var template = _userController.Value.GetMailTemplate(owner.UserId, MailTemplates.USER_PASSWORD_RESET_PINCODE_LETTER);
        var letter = new UserPasswordResetPincodeLetter
        {
            PasswordResetPincode = pincode,
            Location = _serverController.Value.GetIPGelocationDataForMailTemplate(ip)
        };
        var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        var body = _packageController.Value.EvaluateTemplate(template.SmsBody, table);

        var message = SendSms(user.MobilePhone, body, user.Country);
        if (message.Status == MessageResource.StatusEnum.Failed || message.Status == MessageResource.StatusEnum.Undelivered)
            _taskManager.WriteWarning($"The password reset PIN SMS was not delivered. Status - {message.Status}. ErrorCode - {message.ErrorCode}.");
    }

    /// <summary>
    /// The organization's accounts that hold the tenant's Global Administrator role: the role found among the directory
    /// role templates by its display name (as MicrosoftOnlineServicesController finds it), its members matched to the
    /// accounts by Azure object id; none when the organization has no Microsoft Online service.
    /// </summary>
    public List<ExchangeAccount> GetOrganizationGlobalAdministratorUsers(int itemId)
    {
        var role = (_microsoftOnlineServicesController.Value.GetDirectoryRoleTemplates(itemId) ?? Array.Empty<DirectoryRole>())
            .FirstOrDefault(r => r.DisplayName == "Global Administrator");
        if (role == null || !Guid.TryParse(role.RoleTemplateId, out var roleTemplateId))
            return new List<ExchangeAccount>();

        var memberIds = (_microsoftOnlineServicesController.Value.GetAADRoleMembersById(itemId, roleTemplateId) ?? new List<MsolRoleMember>())
            .Where(m => !string.IsNullOrEmpty(m.ObjectId))
            .Select(m => m.ObjectId)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        return GetAllOrganizationAccounts(itemId)
            .Where(a => !string.IsNullOrEmpty(a.AzureObjectId) && memberIds.Contains(a.AzureObjectId))
            .ToList();
    }
}
