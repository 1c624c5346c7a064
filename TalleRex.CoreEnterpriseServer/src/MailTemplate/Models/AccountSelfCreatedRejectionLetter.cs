/*
 * Adds a rejection Reason to the members of AccountSelfCreatedLetter.
 */
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class AccountSelfCreatedRejectionLetter : AccountSelfCreatedLetter
    {
        public string Reason { get; set; }
    }
}
