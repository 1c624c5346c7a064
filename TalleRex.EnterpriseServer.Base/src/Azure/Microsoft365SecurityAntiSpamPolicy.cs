/*
 * A plain settings container for a hosted content filter (anti-spam) policy, made only of
 * auto-implemented properties with no logic, validation or defaults beyond the language's own.
 * Callers fill it and read it back as a unit. Numeric settings start at zero, strings and arrays
 * at null, and each enum property at its zero value. Nothing here enforces ranges, cross-field
 * consistency or non-null lists, so any such rules belong to the code that builds or consumes the
 * object.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class Microsoft365SecurityAntiSpamPolicy
    {
        /// <summary>
        /// Nothing here checks the range, so an unset object carries a threshold of 0.
        /// </summary>
        public int BulkThreshold { get; set; }

        public int QuarantineRetentionPeriod { get; set; }

        public bool SpamZapEnabled { get; set; }

        public bool PhishZapEnabled { get; set; }

        public bool InlineSafetyTipsEnabled { get; set; }

        /// <summary>
        /// Each action property has its own enum type, so a value of one action cannot be assigned
        /// to another without an explicit cast.
        /// </summary>
        public ExchangeOnlineHostedContentFilterPolicySpamActionEnum SpamAction { get; set; }

        public ExchangeOnlineHostedContentFilterPolicyHighConfidenceSpamActionEnum HighConfidenceSpamAction { get; set; }

        public ExchangeOnlineHostedContentFilterPolicyPhishSpamActionEnum PhishSpamAction { get; set; }

        public ExchangeOnlineHostedContentFilterPolicyBulkSpamActionEnum BulkSpamAction { get; set; }

        public ExchangeOnlineHostedContentFilterPolicyHighConfidencePhishActionEnum HighConfidencePhishAction { get; set; }

        public ExchangeOnlineHostedContentFilterTestModeActionEnum TestModeAction { get; set; }

        /// <summary>
        /// These strings are left null when unset; the class does not treat null differently from
        /// empty.
        /// </summary>
        public string AddXHeaderValue { get; set; }

        public string ModifySubjectValue { get; set; }

        public string RedirectToRecipients { get; set; }

        public string TestModeBccToRecipients { get; set; }

        public string SpamQuarantineTag { get; set; }

        public string HighConfidenceSpamQuarantineTag { get; set; }

        public string PhishQuarantineTag { get; set; }

        public string HighConfidencePhishQuarantineTag { get; set; }

        public string BulkQuarantineTag { get; set; }

        /// <summary>
        /// The sixteen properties from here to MarkAsSpamWebBugsInHtml all share one option enum,
        /// so they can be set or compared uniformly.
        /// </summary>
        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum IncreaseScoreWithBizOrInfoUrls { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum IncreaseScoreWithImageLinks { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum IncreaseScoreWithNumericIps { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum IncreaseScoreWithRedirectToOtherPort { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamBulkMail { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamEmbedTagsInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamEmptyMessages { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamFormTagsInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamFramesInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamFromAddressAuthFail { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamJavaScriptInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamNdrBackscatter { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamObjectTagsInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamSensitiveWordList { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamSpfRecordHardFail { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum MarkAsSpamWebBugsInHtml { get; set; }

        /// <summary>
        /// The enable flags are independent of their lists: a flag may be true with a null list, or
        /// false with entries present.
        /// </summary>
        public bool EnableLanguageBlockList { get; set; }

        public bool EnableRegionBlockList { get; set; }

        /// <summary>
        /// The list properties default to null rather than empty arrays, so readers must handle
        /// null before iterating.
        /// </summary>
        public string[] LanguageBlockList { get; set; }

        public string[] RegionBlockList { get; set; }

        public string[] AllowedSenders { get; set; }

        public string[] AllowedSenderDomains { get; set; }

        public string[] BlockedSenders { get; set; }

        public string[] BlockedSenderDomains { get; set; }
    }
}
