using System;
using System.Collections;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Templates;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Summary letters of accounts and spaces.
    /// </summary>
    public partial class PackageController
    {
        public string BuildMessageBccField(params string[] bccAddresses)
        {
            // the addresses given, without empty ones or repeats, as MailHelper splits a recipient list (';' or ',')
            return string.Join(";", (bccAddresses ?? new string[0])
                .Where(address => !string.IsNullOrWhiteSpace(address))
                .Select(address => address.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase));
        }

        public string EvaluateTemplate(string template, Hashtable items)
        {
            return new Template(template).Evaluate(items);
        }

        public string EvaluateSignature(string template, Hashtable items)
        {
            // signatures are written in the same template language as the letters
            return new Template(template).Evaluate(items);
        }

        public string EvaluateAccountTempate(int userId, string template, bool signup, bool email)
        {
            // the account summary letter's values: the user, the reseller, the user's spaces with their plans, add-ons and quotas
            AccountSummaryLetter letter = AccountSummaryLetterExtension.GetModel(userId, signup, email, _userController, this);
            return EvaluateTemplate(template, letter.GetTemplateHashtable(_userController.Value, _organizationController.Value));
        }

        public string GetEvaluatedAccountTemplateBody(int userId, bool signup)
        {
            UserInfo user = _userController.Value.GetUser(userId);
            if (user == null)
            {
                return null;
            }

            MailTemplateItem template = _userController.Value.GetMailTemplate(userId, nameof(AccountSummaryLetter));
            return EvaluateAccountTempate(userId, user.HtmlMail ? template.HtmlBody : template.TextBody, signup, false);
        }

        public int SendAccountSummaryLetter(int userId, string to, string bcc, bool signup)
        {
            UserInfo user = _userController.Value.GetUser(userId);
            if (user == null)
            {
                return BusinessErrorCodes.ERROR_USER_NOT_FOUND;
            }

            // the user's own address unless another is given, at the template's priority
            MailTemplateItem template = _userController.Value.GetMailTemplate(userId, nameof(AccountSummaryLetter));
            string subject = EvaluateAccountTempate(userId, template.Subject, signup, true);
            string body = EvaluateAccountTempate(userId, user.HtmlMail ? template.HtmlBody : template.TextBody, signup, true);

            return _mailHelper.Value.SendMessage(template.From, string.IsNullOrEmpty(to) ? user.Email : to, template.CC,
                BuildMessageBccField(bcc), subject, body, null, template.Priority, user.HtmlMail, null, null);
        }
    }
}
