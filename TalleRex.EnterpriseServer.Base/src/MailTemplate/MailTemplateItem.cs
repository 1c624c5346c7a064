/*
 * Holds one mail template as settable properties with no logic. The Serializable mark lets runtime
 * serializers persist each property's backing field.
 */
using System;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Base.MailTemplate
{
    [Serializable]
    public class MailTemplateItem
    {
        public string Name { get; set; }
        public bool Enable { get; set; }
        public string Subject { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string HtmlBody { get; set; }
        public string TextBody { get; set; }
        public string SmsBody { get; set; }
        /// <summary>
        /// MailPriority comes from System.Net.Mail, so values map directly onto that library's Low,
        /// Normal and High.
        /// </summary>
        public MailPriority Priority { get; set; }
        public int NoitificationDays { get; set; }
        public bool ResellerEnable { get; set; }
        public string NoChangesHtmlBody { get; set; }
        public string NoChangesTextBody { get; set; }
        public string AipLabelId { get; set; }
    }
}
