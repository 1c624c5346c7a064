using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>The letters of organization users: how a user's creation ended, a password reset PIN.</summary>
public partial class OrganizationController
{
    public void SendCreateNewUserSuccessMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName)
    {
        SendCreateNewUserLetter(MailTemplates.CREATE_USER_SUCCESS_LETTER, itemId, userId, createdBy, organizationName, createdUserDisplayName, null);
    }

    public void SendCreateNewUserFinishedWithErrorsMessage(int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName, string errorsMessage)
    {
        SendCreateNewUserLetter(MailTemplates.CREATE_USER_FINISHED_WITH_ERRORS_LETTER, itemId, userId, createdBy, organizationName, createdUserDisplayName, errorsMessage);
    }

    /// <summary>
    /// The letter of the organization owner's (userId) template goes to the panel user who created the account (else to the
    /// owner); without an address nothing is sent and a warning is written.
    /// </summary>
    private void SendCreateNewUserLetter(string template, int itemId, int userId, int createdBy, string organizationName, string createdUserDisplayName, string errorsMessage)
    {
        var owner = _userController.Value.GetUser(userId);
        var creator = createdBy > 0 ? _userController.Value.GetUser(createdBy) : null;
        var emailTo = !string.IsNullOrEmpty(creator?.Email) ? creator.Email : owner?.Email;
        if (owner == null || string.IsNullOrEmpty(emailTo))
        {
            _taskManager.WriteWarning($"The {template} of organization {itemId} was not sent: no recipient address.");
            return;
        }

        var letter = new OrganizationCreateNewUser
        {
            CreatedUserDisplayName = createdUserDisplayName,
            OrganizationName = organizationName,
            CreatedByUserDisplayName = creator?.GetFullName(),
            ErrorsMessage = errorsMessage
        };
        var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        _mailHelper.Value.SendMessageBasedOnTemplate(owner, template, emailTo, table);
    }

    /// <summary>
    /// Sends the password reset PIN to the user's external e-mail address with the location of the asking address,
    /// in the letter template of the organization's owner; without an external address nothing is sent.
    /// </summary>
    public void SendResetUserPasswordPincodeEmail(OrganizationUser user, string pincode, string ip)
    {
        if (string.IsNullOrEmpty(user?.ExternalEmail))
        {
            _taskManager.WriteWarning("The password reset PIN was not sent: the user has no external e-mail address.");
            return;
        }

        var org = GetOrganization(user.ItemId);
        var package = org == null ? null : _packageController.Value.GetPackage(org.PackageId);
        var owner = package == null ? null : _userController.Value.GetUser(package.UserId);
        if (owner == null)
            return;

        var letter = new UserPasswordResetPincodeLetter
        {
            PasswordResetPincode = pincode,
            Location = _serverController.Value.GetIPGelocationDataForMailTemplate(ip)
        };
        var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        _mailHelper.Value.SendMessageBasedOnTemplate(owner, MailTemplates.USER_PASSWORD_RESET_PINCODE_LETTER, user.ExternalEmail, table);
    }
}
