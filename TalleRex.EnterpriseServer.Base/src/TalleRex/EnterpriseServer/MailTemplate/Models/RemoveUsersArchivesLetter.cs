/*
 * Reports removed archive names and error messages, and derives the removal count and error flag
 * from the two lists, which start empty.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
	public class RemoveUsersArchivesLetter : StatementModel 
	{
		public UserInfoInternal User { get; set; }

		[ForeachStatement(Variable = "Record")]
		public List<string> RemovedArchives { get; set; }
		[ForeachStatement(Variable = "Record")]
		public List<string> ErrorMessages { get; set; }

		/// <summary>
		/// Derived on each read, so adding to RemovedArchives or ErrorMessages updates these values
		/// at once.
		/// </summary>
		public int NumberOfRemoved { get { return RemovedArchives.Count; } }

		public bool ErrorsExists { get { return ErrorMessages.Any(); } }

		public string Result { get; set; }

		public RemoveUsersArchivesLetter()
		{
			RemovedArchives = new List<string>();
			ErrorMessages = new List<string>();
		}
	}
}
