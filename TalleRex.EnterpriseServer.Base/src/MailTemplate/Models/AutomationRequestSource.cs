/*
 * The three sources an automated request can come from, numbered 0 to 2.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public enum AutomationRequestSource
    {
        PowerAutomate,
        Zapier,
        Telrivan,
    }
}
