/*
 * Serializable mail template item that carries an HTML flag, a StatementModel and a private list
 * of mail attachments.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    [Serializable]
    public class Letter : MailTemplateItem
    {
        public bool isHtml { get; set; }
        public StatementModel Model { get; set; }
        List<Attachment> Attachments { get; set; }
    }
}
