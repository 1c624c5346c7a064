/*
 * Carries the result of a mailbox archive run for a letter: the archives produced, the mailbox
 * type, a result text and the target address. Archives starts empty from the constructor, and each
 * ArchiveRecordItem holds its size and creation time as already formatted strings.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class MailboxArchiveResultMessage : StatementModel
{
    /// <summary>
    /// Each element is named Archive by the ForeachStatement attribute.
    /// </summary>
    [ForeachStatement(Variable = "Archive")]
    public List<ArchiveRecordItem> Archives { get; set; }

    public string MailboxType { get; set; }

    public string ResultInfo { get; set; }

    /// <summary>
    /// Gets or sets the recipient target address.
    /// </summary>
    /// <value>The smtp mailbox address.</value>
    public string SmtpMailboxAddress { get; set; }

    public MailboxArchiveResultMessage()
    {
        Archives = new List<ArchiveRecordItem>();
    }
}

public class ArchiveRecordItem
{
    public string Name { get; set; }
    public string ArchivePath { get; set; }
    public string Size { get; set; }
    public string Created { get; set; }
}
