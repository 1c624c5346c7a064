/*
 * Collects user, product and message rows for a charges mail; the ForeachStatement attribute names
 * each row Record, and Records starts empty.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
	public class ChargesLetter : StatementModel 
	{
		[ForeachStatement(Variable = "Record")]
        public IEnumerable<ChargesRecordItem> Records { get; set; }

	    public ChargesLetter()
		{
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
