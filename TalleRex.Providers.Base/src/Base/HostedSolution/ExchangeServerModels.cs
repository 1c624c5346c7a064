using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.ExchangeOnlineServices;

// Models that the enterprise server's Exchange controller takes and returns.
namespace TalleRex.Providers.Base.HostedSolution
{
    [Serializable]
    public class ExchangeOrganizationExt
    {
        /// <summary>The organization's service item (what the mailbox rule tasks look the organization up by).</summary>
        public int ItemId { get; set; }
    }

    [Serializable]
    public class ExchangeMailboxCalendarSettings
    {
    }

    [Serializable]
    public class ExchangeAccountSignatureIds
    {
        // The account's new-mail and reply signatures (ExchangeAccounts.EmailSignatureId and
        // EmailReplySignatureId); null where none is set.
        public int? EmailSignatureId { get; set; }
        public int? ReplySignatureId { get; set; }
    }

    /// <summary>A distribution list with no members, as the empty distribution lists report finds it.</summary>
    [Serializable]
    public class ExchangeEmptyDistributionListModel
    {
        public string DisplayName { get; set; }

        public string PrimarySMTPAddress { get; set; }

        public List<ExchangeAccount> ManagedBy { get; set; }

        public bool ManagerAddedAsMember { get; set; }

        public bool RequireSenderAuthenticationEnabled { get; set; }
    }
}

namespace TalleRex.Providers.Base.ResultObjects
{
    [Serializable]
    public class ExchangeDistributionListResult : ResultObject
    {
        // The list's permissions (send as, send on behalf) as the Exchange service answers them.
        public TalleRex.Providers.HostedSolution.ExchangeDistributionList Value { get; set; }
    }
}
