using System;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// What a mailbox's own manager may change (stored by name with the account); the members
    /// that the enterprise server names.
    /// </summary>
    [Flags]
    public enum MailboxManagerActions
    {
        None = 0,
        GeneralSettings = 1,
        MailFlowSettings = 2,
        AdvancedSettings = 4,
        EmailAddresses = 8,
        General = 16
    }
}
