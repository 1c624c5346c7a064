/*
 * Adds a Reason string; every other property and its attribute comes from
 * AccountSelfCreatedLetter.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedRejectionLetter : AccountSelfCreatedLetter
    {
        public string Reason { get; set; }
    }
}
