using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.DnsServers;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// The whole External DNS policy resolved in one read: resolver set, timeout/retry policy and the newly-registered-domain
    /// threshold, validated and defaulted. One instance is built per cached window, so the resolution path and the
    /// analysis path never see a half-applied mix of old and new values.
    /// </summary>
    ///
    /// <remarks>Constructing one does no I/O. The only work in <c>From</c> is the in-memory normalisation.</remarks>
    public sealed class ExternalDnsSettings
    {
        /// <summary>The usable resolvers with the platform's own servers already taken out.</summary>
        public IReadOnlyList<ExternalDnsResolverEndpoint> Resolvers { get; }

        /// <summary>The per-try timeout, or the default when the stored value is out of range.</summary>
        public int TimeoutMs { get; }

        /// <summary>The retry count, or the default when the stored value is out of range.</summary>
        public int Retries { get; }

        /// <summary>What was dropped and why.</summary>
        public IReadOnlyList<string> Rejected { get; }

        /// <summary>
        /// Kept in 1 to 365 by WithNewlyRegisteredDomainDays; a missing, unparsable or out-of-range
        /// value gives the default.
        /// </summary>
        public int NewlyRegisteredDomainDays { get; private set; } = Base.Users.UserSettings.DomainPolicy_NewlyRegisteredDomainDaysDefaultValue;

        public bool PublicSuffixIncludePrivate { get; private set; } =
            Base.Users.UserSettings.DomainPolicy_PublicSuffixIncludePrivateDefaultValue;

        public string PublicSuffixLocalAdditions { get; private set; } = string.Empty;

        public bool PublicSuffixAutoSync { get; private set; } = Base.Users.UserSettings.DomainPolicy_PublicSuffixAutoSyncDefaultValue;

        /// <summary>
        /// Takes the values as given and does no range checks; From is the path that validates and
        /// defaults them.
        /// </summary>
        public ExternalDnsSettings(IReadOnlyList<ExternalDnsResolverEndpoint> resolvers, int timeoutMs, int retries, IReadOnlyList<string> rejected)
        {
            Resolvers = resolvers;
            TimeoutMs = timeoutMs;
            Retries = retries;
            Rejected = rejected;
        }

        /// <summary>
        /// Sets this instance in place and returns it so it can be chained after From. "0" or "400"
        /// both fall back to the default.
        /// </summary>
        public ExternalDnsSettings WithNewlyRegisteredDomainDays(string? days)
        {
            NewlyRegisteredDomainDays = int.TryParse(days, out var parsed) && parsed >= 1 && parsed <= 365
                ? parsed
                : Base.Users.UserSettings.DomainPolicy_NewlyRegisteredDomainDaysDefaultValue;
            return this;
        }

        /// <summary>
        /// Each flag falls back to its default unless it parses as a bool. A null additions string
        /// becomes empty so readers never see null.
        /// </summary>
        public ExternalDnsSettings WithPublicSuffix(string? includePrivate, string? localAdditions, string? autoSync)
        {
            PublicSuffixIncludePrivate = bool.TryParse(includePrivate, out var parsedPrivate)
                ? parsedPrivate
                : Base.Users.UserSettings.DomainPolicy_PublicSuffixIncludePrivateDefaultValue;

            PublicSuffixLocalAdditions = localAdditions ?? string.Empty;

            PublicSuffixAutoSync = bool.TryParse(autoSync, out var parsedAuto)
                ? parsedAuto
                : Base.Users.UserSettings.DomainPolicy_PublicSuffixAutoSyncDefaultValue;

            return this;
        }

        /// <summary>
        /// Resolves the settings from the raw stored values.
        /// </summary>
        ///
        /// <param name="resolvers">The resolver list string, or null to use the default.</param>
        /// <param name="timeoutMs">The timeout as stored, or null.</param>
        /// <param name="retries">The retry count as stored, or null.</param>
        /// <param name="ownDnsServerAddresses">Every address the platform's own servers answer on. A resolver in this set is excluded: it answers from the zones we host.</param>
        public static ExternalDnsSettings From(string? resolvers, string? timeoutMs, string? retries, ICollection<string> ownDnsServerAddresses)
        {
            // A null list means nothing is stored, so the default list is parsed; an empty stored
            // string is parsed as it stands.
            var parsed = Base.DnsServers.ExternalDnsResolverList.Parse(resolvers ?? Base.Users.UserSettings.DomainPolicy_ExternalDnsResolversDefaultValue);

            // Parse errors come first in Rejected, followed by the own-server exclusions, so one
            // list explains everything that was dropped.
            var rejected = new List<string>(parsed.Errors);
            var usable = new List<ExternalDnsResolverEndpoint>();

            foreach (var resolver in parsed.Resolvers)
            {
                // The comparison relies on the set's comparer and on the address text matching the
                // form the set was built in.
                if (ownDnsServerAddresses.Contains(resolver.Address))
                {
                    rejected.Add($"'{resolver}' is one of our own DNS servers and answers from the zones we host.");
                    continue;
                }

                usable.Add(resolver);
            }

            // Accepted range is 500 to 30000 ms inclusive; "499" or "abc" gives the default rather
            // than an error.
            var timeout = int.TryParse(timeoutMs, out var parsedTimeout) && parsedTimeout >= 500 && parsedTimeout <= 30000
                ? parsedTimeout
                : Base.Users.UserSettings.DomainPolicy_ExternalDnsTimeoutMsDefaultValue;
            
            // Zero retries is valid and means a single try; anything above 5 gives the default.
            var retryCount = int.TryParse(retries, out var parsedRetries) && parsedRetries >= 0 && parsedRetries <= 5
                ? parsedRetries
                : Base.Users.UserSettings.DomainPolicy_ExternalDnsRetriesDefaultValue;

            return new ExternalDnsSettings(usable, timeout, retryCount, rejected);
        }
    }
}
