/*
 * Extends MailTemplateItem with an isHtml flag, a StatementModel and a private attachment list,
 * and marks itself serializable.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Code.MailTemplate;

[Serializable]
public class Letter : MailTemplateItem
{
    public bool isHtml { get; set; }
    public StatementModel Model { get; set; }

    private List<Attachment> Attachments { get; set; }
}
