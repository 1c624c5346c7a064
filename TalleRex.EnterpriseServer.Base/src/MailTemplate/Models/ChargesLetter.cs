/*
 * Lists charge messages, each with its user and product, for an email.
 */
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class ChargesLetter : StatementModel
    {
        public ChargesLetter()
        {
            // Records starts as an empty sequence. Because it is typed IEnumerable, which has no
            // Add, filling it means assigning a new sequence.
            Records = new List<ChargesRecordItem>();
        }

        [ForeachStatement(Variable= "Record")]
        public IEnumerable<ChargesRecordItem> Records { get; set; }
    }

    public class ChargesRecordItem
    {
        public string UserName { get; set; }
        public string Product { get; set; }
        public string Message { get; set; }
    }
}
