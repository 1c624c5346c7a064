/*
 * A plain record: a template Name plus four flags, one for each of the subject, HTML, text and SMS
 * parts.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate
{
    public class MailTemplateCustomisationStatus
    {
        public string Name { get; set; }
        public bool IsSubjectCustomised { get; set; }
        public bool IsHtmlCustomised { get; set; }
        public bool IsTextCustomised { get; set; }
        public bool IsSmsCustomised { get; set; }
    }
}
