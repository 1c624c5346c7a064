using System;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

// IOrganizationController, first half: the sign-in notices (the older UserController's
// SendLoginFail/SuccessEmailNotification in this layer's form).
public partial class OrganizationController
{
    public void SendLoginFailEmailNotification(string login, string ip)
    {
        SendLoginEmailNotification(login, ip, MailTemplates.WEB_DEV_LOGIN_FAIL_MESSAGE, "SendLoginFailEmailNotification", false);
    }

    public void SendLoginSuccessEmailNotification(string login, string ip)
    {
        // Unlike the failure notice, the success notice goes out only while its template is enabled.
        SendLoginEmailNotification(login, ip, MailTemplates.WEB_DEV_LOGIN_SUCCESS_MESSAGE, "SendLoginSuccessEmailNotification", true);
    }

    private void SendLoginEmailNotification(string login, string ip, string templateName, string taskName, bool onlyWhenEnabled)
    {
        using (_taskManager.StartTask("User", taskName, login))
        {
            _taskManager.WriteParameter("IP", ip);
            try
            {
                var user = _userController.Value.GetUserInternally(login);
                if (user == null)
                {
                    _taskManager.WriteWarning("User not found: " + login + ".");
                    return;
                }

                var template = _userController.Value.GetMailTemplate(user.UserId, templateName);
                var model = new WebDevLoginMessage
                {
                    IP = ip,
                    User = user,
                    Login = login,
                    Whois = _serverController.Value.GetWhois(ip, true),
                    Location = _serverController.Value.GetIPGelocationDataForMailTemplate(ip)
                };
                _taskManager.WriteParameter("Whois", model.Whois);

                if (onlyWhenEnabled && !template.Enable)
                {
                    _taskManager.Write("Mail Template is disabled");
                    return;
                }

                var table = model.GetTemplateHashtable(_userController.Value, this);
                var body = _packageController.Value.EvaluateTemplate(template.HtmlBody, table);
                var subject = _packageController.Value.EvaluateTemplate(template.Subject, table);
                _mailHelper.Value.SendMessage(template.From, user.Email, template.CC, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), template.Priority, true);
            }
            catch (Exception ex)
            {
                // A notice that cannot go out does not fail the sign-in that asked for it.
                _taskManager.WriteError(ex);
            }
        }
    }
}
