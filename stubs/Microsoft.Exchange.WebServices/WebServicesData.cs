// Stand-in for Microsoft.Exchange.WebServices (EWS Managed API), not served by any registry here.
// Only the names that TalleRex.EnterpriseServer.Code's Exchange Online mailbox export passes around: which mailbox root a
// pass starts from, and the credentials slot of its options. No EWS request is made by this build.
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>The mailbox roots the export distinguishes: the primary mailbox and the archive.</summary>
    public enum WellKnownFolderName
    {
        MsgFolderRoot,
        ArchiveMsgFolderRoot,
        ArchiveRecoverableItemsRoot,
        AdminAuditLogs
    }

    /// <summary>Credentials an EWS connection would present.</summary>
    public abstract class ExchangeCredentials
    {
    }
}
