    /*
     * Plain data holder for one hosted content filter policy: identifiers, allow and block lists,
     * actions per verdict, quarantine tag names, scoring options, safety switches and test mode
     * settings. No property carries an attribute. Value types default to false or 0 and reference
     * types default to null, so a fresh object reads as a policy with every switch off and every
     * list missing.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices;

    [Serializable]
    public class ExchangeOnlineHostedContentFilterPolicy
    {
        public string Id { get; set; }

        public string Identity { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string AddXHeaderValue{ get; set; }

        /// <summary>
        /// The allow and block lists are plain string arrays that stay null until assigned, so
        /// check for null before iterating them.
        /// </summary>
        public string[] AllowedSenderDomains { get; set; }

        public string[] AllowedSenders { get; set; }

        public string[] BlockedSenderDomains { get; set; }

        public string[] BlockedSenders { get; set; }

        public string BulkQuarantineTag { get; set; }

        /// <summary>
        /// Each action is a nullable enum, so an absent value stays null. Each also has a matching
        /// quarantine tag string that this class does not keep in step with it.
        /// </summary>
        public ExchangeOnlineHostedContentFilterPolicyBulkSpamActionEnum? BulkSpamAction { get; set; }

        /// <summary>
        /// Plain int, so an unset threshold reads as 0.
        /// </summary>
        public int BulkThreshold { get; set; }

        public bool DownloadLink { get; set; }

        public bool EnableLanguageBlockList { get; set; }

        public bool EnableRegionBlockList { get; set; }

        public ExchangeOnlineHostedContentFilterPolicyHighConfidencePhishActionEnum? HighConfidencePhishAction { get; set; }

        public string HighConfidencePhishQuarantineTag { get; set; }

        public ExchangeOnlineHostedContentFilterPolicyHighConfidenceSpamActionEnum? HighConfidenceSpamAction { get; set; }

        public string HighConfidenceSpamQuarantineTag { get; set; }

        /// <summary>
        /// All IncreaseScore* and MarkAsSpam* options share the type
        /// ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum, so a value valid for one
        /// of them is valid for all.
        /// </summary>
        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? IncreaseScoreWithBizOrInfoUrls { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? IncreaseScoreWithImageLinks { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? IncreaseScoreWithNumericIps { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? IncreaseScoreWithRedirectToOtherPort { get; set; }

        public bool InlineSafetyTipsEnabled { get; set; }

        /// <summary>
        /// The language and region block lists are separate from their enable switches, and the
        /// class does not tie an array to its switch.
        /// </summary>
        public string[] LanguageBlockList { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamBulkMail { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamEmbedTagsInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamEmptyMessages { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamFormTagsInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamFramesInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamFromAddressAuthFail { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamJavaScriptInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamNdrBackscatter { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamObjectTagsInHtml { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamSensitiveWordList { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamSpfRecordHardFail { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum? MarkAsSpamWebBugsInHtml{ get; set; }
            
        /// <summary>
        /// ModifySubjectValue and AddXHeaderValue are free-text strings, not enums.
        /// </summary>
        public string ModifySubjectValue { get; set; }

        public string PhishQuarantineTag { get; set; }

        public ExchangeOnlineHostedContentFilterPolicyPhishSpamActionEnum? PhishSpamAction { get; set; }

        public bool PhishZapEnabled { get; set; }

        /// <summary>
        /// Plain int, so an unset period reads as 0.
        /// </summary>
        public int QuarantineRetentionPeriod { get; set; }

        public string[] RedirectToRecipients { get; set; }

        public string[] RegionBlockList { get; set; }

        public ExchangeOnlineHostedContentFilterPolicySpamActionEnum? SpamAction { get; set; }

        public string SpamQuarantineTag { get; set; }

        public bool SpamZapEnabled { get; set; }

        /// <summary>
        /// Its enum type name lacks the "Policy" part that the other action enum names carry.
        /// </summary>
        public ExchangeOnlineHostedContentFilterTestModeActionEnum? TestModeAction { get; set; }

        public string[] TestModeBccToRecipients { get; set; }

        public bool IsDefault { get; set; }
    }
