using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: account deletion letters, as the create-user letters
// (SendCreateNewUserLetter) and DisableMailboxTask's delete-mailbox letters are sent.
public partial class OrganizationController
{
    public void SendDeleteAccountSuccessMessage(int itemId, int accountId, int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string linkToDeletedAccountDetails)
    {
        var deleter = deletedBy > 0 ? _userController.Value.GetUser(deletedBy) : null;
        SendDeleteAccountLetter(MailTemplates.DELETE_ACCOUNT_SUCCESS_MESSAGE, userId, deleter,
            DeleteAccountMessageExtension.GetSuccessModel(deletedAccountDisplayName, organizationName, deleter?.GetFullName(), linkToDeletedAccountDetails));
    }

    public void SendDeleteAccountFailMessage(int userId, int deletedBy, string organizationName, string deletedAccountDisplayName, string exceptionMessage)
    {
        var deleter = deletedBy > 0 ? _userController.Value.GetUser(deletedBy) : null;
        SendDeleteAccountLetter(MailTemplates.DELETE_ACCOUNT_FAIL_MESSAGE, userId, deleter,
            DeleteAccountMessageExtension.GetFailModel(deletedAccountDisplayName, organizationName, deleter?.GetFullName(), exceptionMessage));
    }

    /// <summary>
    /// The letter of the organization owner's (userId) template goes to the panel user who deleted the account (else to the
    /// owner); without an address nothing is sent and a warning is written.
    /// </summary>
    private void SendDeleteAccountLetter(string template, int userId, TalleRex.EnterpriseServer.Base.Users.UserInfo deleter, DeleteAccountMessage letter)
    {
        var owner = _userController.Value.GetUser(userId);
        var emailTo = !string.IsNullOrEmpty(deleter?.Email) ? deleter.Email : owner?.Email;
        if (owner == null || string.IsNullOrEmpty(emailTo))
        {
            _taskManager.WriteWarning($"The {template} letter was not sent: no recipient address.");
            return;
        }
        var table = letter.GetTemplateHashtable(_userController.Value, (IOrganizationController)this);
        _mailHelper.Value.SendMessageBasedOnTemplate(owner, template, emailTo, table);
    }
}
