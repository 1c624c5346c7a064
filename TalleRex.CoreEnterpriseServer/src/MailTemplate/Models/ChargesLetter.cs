/*
 * Data model deriving from StatementModel that carries a sequence of charge records, each with
 * user name, product and message text.
 */
using System.Collections.Generic;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class ChargesLetter : StatementModel
    {
        [ForeachStatement(Variable = "Record")]
        public IEnumerable<ChargesRecordItem> Records { get; set; }

        public ChargesLetter()
        {
            // Starts as an empty List, so an unfilled letter exposes an empty sequence rather than
            // null.
            Records = new List<ChargesRecordItem>();
        }
    }

    public class ChargesRecordItem
    {
        public string UserName { get; set; }
        public string Product { get; set; }
        public string Message { get; set; }
    }
}
