/*
 * Collects the archive names a run sorted into removed, not found, imported, removed-process and
 * unmatched lists, plus any error messages. It exposes the size of each list as a count the
 * template can print. The counts and ErrorsExists are read from the lists on every access, so they
 * match whatever has been added so far.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class RemoveUsersArchivesLetter : StatementModel
    {
        /// <summary>
        /// RemovedProcessArchives is not created here. It must be assigned before
        /// NumberOfRemovedProcessArchives is read, and StatementModel.GetStatements(object) reads
        /// that count too, because it reads every property value.
        /// </summary>
        public RemoveUsersArchivesLetter()
        {
            RemovedArchives = new List<string>();
            ErrorMessages = new List<string>();
            NotFoundArchives = new List<string>();
            ImportedArchives = new List<string>();
            UnmatchedArchives = new List<string>();
        }

        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "RemovedArchives")]
        public List<string> RemovedArchives { get; set; }

        [ForeachStatement(Variable = "NotFoundArchives")]
        public List<string> NotFoundArchives { get; set; }

        [ForeachStatement(Variable = "ImportedArchives")]
        public List<string> ImportedArchives { get; set; }
        [ForeachStatement(Variable = "RemovedProcessArchives")]
        public List<string> RemovedProcessArchives { get; set; }

        [ForeachStatement(Variable = "ErrorMessages")]
        public List<string> ErrorMessages { get; set; }

        [ForeachStatement(Variable = "UnmatchedArchives")]
        public List<string> UnmatchedArchives { get; set; }

        public int NumberOfRemoved => RemovedArchives.Count;

        public int NumberOfNotFound => NotFoundArchives.Count;

        public int NumberOfImported => ImportedArchives.Count;

        public int NumberOfRemovedProcessArchives => RemovedProcessArchives.Count;

        public int NumberOfUnmatchedArchives => UnmatchedArchives.Count;

        public bool ErrorsExists => ErrorMessages.Any();

        /// <summary>
        /// Result and IsTestMode are set by the caller; nothing in this class derives them.
        /// </summary>
        public string Result { get; set; }

        public bool IsTestMode { get; set; }
    }
}
