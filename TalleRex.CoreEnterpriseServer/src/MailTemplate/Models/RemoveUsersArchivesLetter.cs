/*
 * Data model deriving from StatementModel for an archive cleanup report that holds a user, the
 * names of removed archives, error messages and a result text.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.CoreTemplates.Attributes;

namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class RemoveUsersArchivesLetter : StatementModel
    {
        public RemoveUsersArchivesLetter()
        {
            // Both lists start empty, so NumberOfRemoved and ErrorsExists can be read on a new
            // letter without a null check.
            RemovedArchives = new List<string>();
            ErrorMessages = new List<string>();
        }

        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "RemovedArchives")]
        public List<string> RemovedArchives { get; set; }

        [ForeachStatement(Variable = "ErrorMessages")]
        public List<string> ErrorMessages { get; set; }

        /// <summary>
        /// Counts entries in RemovedArchives, so duplicate names are each counted.
        /// </summary>
        public int NumberOfRemoved
        {
            get { return RemovedArchives.Count; }
        }

        public bool ErrorsExists
        {
            get { return ErrorMessages.Any(); }
        }

        /// <summary>
        /// Set separately and not derived from ErrorsExists, so the caller must keep it consistent
        /// with the lists.
        /// </summary>
        public string Result { get; set; }
    }
}
