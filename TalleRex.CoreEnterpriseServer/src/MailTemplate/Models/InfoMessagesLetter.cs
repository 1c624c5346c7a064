/*
 * Data model deriving from StatementModel that holds a user and a list of plain text messages.
 */
using System.Collections.Generic;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class InfoMessagesLetter : StatementModel
    {
        public InfoMessagesLetter()
        {
            // Starts empty, so callers can Add messages straight away without creating the list.
            InfoMessages = new List<string>();
        }

        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "InfoMessage")]
        public List<string> InfoMessages { get; set; }
    }
}
