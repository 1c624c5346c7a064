using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Pure decision logic behind the Exchange account reconciliation cycle:
    /// the mailbox-type -> account-kind mapping, the per-mailbox transition decision and the safety
    /// guards. Deliberately free of database and EF Core types so every rule is unit-testable on its own.
    /// </summary>
    public static class MailboxAccountTypeReconciler
    {
        /// <summary>RecipientTypeDetails value of a regular (licensed) user mailbox.</summary>
        public const string MailboxTypeUser = "user";

        /// <summary>RecipientTypeDetails value of a shared mailbox.</summary>
        public const string MailboxTypeShared = "shared";

        /// <summary>RecipientTypeDetails value of a room mailbox.</summary>
        public const string MailboxTypeRoom = "room";

        /// <summary>RecipientTypeDetails value of an equipment mailbox.</summary>
        public const string MailboxTypeEquipment = "equipment";

        /// <summary>Mailbox types other than user / shared / room / equipment — reported, never reclassified.</summary>
        public const string MailboxTypeOther = "other";

        /// <summary>The account kinds the cycle manages.</summary>
        internal static readonly ExchangeAccountType[] ReconciledTypes =
        {
            ExchangeAccountType.User,
            ExchangeAccountType.OnlineMailbox,
            ExchangeAccountType.SharedMailbox,
            ExchangeAccountType.RoomMailbox,
            ExchangeAccountType.Equipment,
        };

        /// <summary>The account kinds whose presence triggers the empty-listing guard.</summary>
        private static readonly ExchangeAccountType[] MailboxStoredTypes =
        {
            ExchangeAccountType.OnlineMailbox,
            ExchangeAccountType.SharedMailbox,
            ExchangeAccountType.RoomMailbox,
            ExchangeAccountType.Equipment,
        };

        /// <summary>
        /// Substrings of failure messages that mean "the provider call is rejected at the source,
        /// retrying within the same cycle achieves nothing" — these abort the cycle, exactly like
        /// an authentication error.
        /// </summary>
        private static readonly string[] NonRetryableMarkers = { "AADSTS", "Unauthorized", "invalid_client", "Credentials:" };

        /// <summary>
        /// Maps a live RecipientTypeDetails value onto the account kind it implies for a reconciled
        /// account. Returns null when the listing is unavailable, the stored kind is not reconciled,
        /// the live type is not recognised or the stored kind already matches. A mailbox without a
        /// known type resolves to ExchangeCommunication.
        /// </summary>
        public static ExchangeAccountType? ResolveTarget(
            ExchangeAccountType stored,
            ExchangeOnlineRecipientTypeDetails? live,
            bool listAvailable)
        {
            // An unavailable listing yields no decision at all, so a failed provider call can
            // never move an account to ExchangeCommunication through the null branch below.
            if (!listAvailable || !ReconciledTypes.Contains(stored))
                return null;
            // A null live type means the account has no mailbox in the listing and falls back to
            // ExchangeCommunication; any unrecognised enum value yields null and is never retyped.
            ExchangeAccountType? mapped = live switch
            {
                ExchangeOnlineRecipientTypeDetails.UserMailbox => ExchangeAccountType.OnlineMailbox,
                ExchangeOnlineRecipientTypeDetails.SharedMailbox => ExchangeAccountType.SharedMailbox,
                ExchangeOnlineRecipientTypeDetails.RoomMailbox => ExchangeAccountType.RoomMailbox,
                ExchangeOnlineRecipientTypeDetails.EquipmentMailbox => ExchangeAccountType.Equipment,
                null => ExchangeAccountType.User,
                _ => null,
            };
            // Returning null on a match lets callers treat any non-null result as a transition to
            // count and write.
            return mapped == stored ? null : mapped;
        }

        /// <summary>
        /// True for the transitions that bypass the organization test mode: an ExchangeCommunication
        /// account becoming an Exchange Online user mailbox, and an ExchangeCommunication or Exchange
        /// Online user account becoming a shared, room or equipment mailbox.
        /// </summary>
        public static bool BypassesOrgTestMode(ExchangeAccountType stored, ExchangeAccountType target)
            => (stored == ExchangeAccountType.User
                && target == ExchangeAccountType.OnlineMailbox)
               || ((stored == ExchangeAccountType.User || stored == ExchangeAccountType.OnlineMailbox)
                   && (target == ExchangeAccountType.SharedMailbox
                       || target == ExchangeAccountType.RoomMailbox
                       || target == ExchangeAccountType.Equipment));

        /// <summary>
        /// The empty-listing guard: an EMPTY mailbox listing while accounts whose stored type
        /// requires a mailbox exist is refused as a cycle outcome.
        /// </summary>
        /// <param name="mailboxCount">Number of mailboxes the provider returned.</param>
        /// <param name="storedTypes">Account kinds of every non-retired account in the organization.</param>
        public static bool IsEmptyListSuspicious(int mailboxCount, IEnumerable<ExchangeAccountType> storedTypes)
            => mailboxCount == 0 && storedTypes.Any(t => MailboxStoredTypes.Contains(t));

        /// <summary>
        /// True for transient listing failures worth retrying within the cycle;
        /// false for auth / credentials failures, which retrying within the same
        /// cycle cannot fix — they abort immediately. Walks the exception chain.
        /// </summary>
        public static bool IsRetryableListError(Exception exception)
        {
            // Walks outward to inner exceptions because provider wrappers can hide the credential
            // failure one or more levels down.
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                // Credential failures abort the cycle; retrying them within the same cycle only
                // repeats the rejection.
                if (current is InvalidCredentialException || current is UnauthorizedAccessException)
                    return false;
                // Message is guarded against null so the marker scan below cannot throw while
                // classifying another exception.
                var message = current.Message ?? string.Empty;
                // Markers are matched case-insensitively anywhere in the text, so a message such
                // as "401 unauthorized" counts as non-retryable.
                if (NonRetryableMarkers.Any(m => message.Contains(m, StringComparison.OrdinalIgnoreCase)))
                    return false;
            }
            // Anything not proven to be an auth failure, including an exception with no recognised
            // marker, is treated as transient.
            return true;
        }

        /// <summary>Maps a RecipientTypeDetails value onto the account kind it implies; null for unrecognised types.</summary>
        public static ExchangeAccountType? FromRecipientTypeDetails(ExchangeOnlineRecipientTypeDetails? typeDetails)
            => FromMailboxTypeString(ToMailboxTypeString(typeDetails));

        /// <summary>Maps a RecipientTypeDetails value onto one of the recognised mailbox-type strings.</summary>
        public static string ToMailboxTypeString(ExchangeOnlineRecipientTypeDetails? typeDetails)
        {
            // Null maps to an empty string, which FromMailboxTypeString does not recognise, so
            // FromRecipientTypeDetails returns null for it rather than ExchangeCommunication as
            // ResolveTarget does.
            return typeDetails switch
            {
                ExchangeOnlineRecipientTypeDetails.UserMailbox => MailboxTypeUser,
                ExchangeOnlineRecipientTypeDetails.SharedMailbox => MailboxTypeShared,
                ExchangeOnlineRecipientTypeDetails.RoomMailbox => MailboxTypeRoom,
                ExchangeOnlineRecipientTypeDetails.EquipmentMailbox => MailboxTypeEquipment,
                null => string.Empty,
                _ => MailboxTypeOther,
            };
        }

        /// <summary>
        /// Maps an ExchangeOnlineMailboxTableItem.MailboxType string onto the account kind it
        /// implies; returns null — with NO decision — for strings it does not recognise: unknown
        /// values never trip a retype.
        /// </summary>
        public static ExchangeAccountType? FromMailboxTypeString(string mailboxType)
        {
            // Comparison ignores case, so "User" or "SHARED" from a table row resolve the same as
            // the constants.
            if (string.Equals(mailboxType, MailboxTypeUser, StringComparison.OrdinalIgnoreCase))
                return ExchangeAccountType.OnlineMailbox;
            if (string.Equals(mailboxType, MailboxTypeShared, StringComparison.OrdinalIgnoreCase))
                return ExchangeAccountType.SharedMailbox;
            if (string.Equals(mailboxType, MailboxTypeRoom, StringComparison.OrdinalIgnoreCase))
                return ExchangeAccountType.RoomMailbox;
            if (string.Equals(mailboxType, MailboxTypeEquipment, StringComparison.OrdinalIgnoreCase))
                return ExchangeAccountType.Equipment;
            return null;
        }

        /// <summary>
        /// The retype that immediately follows account CREATION: an ExchangeCommunication account
        /// with an assigned Exchange Online license and an enabled plan becomes an Exchange Online
        /// user account. Returns null — no retype — otherwise.
        /// </summary>
        public static ExchangeAccountType? ResolveCreatedAccountType(
            ExchangeAccountType stored,
            bool exchangeOnlineLicenseAssigned,
            bool exchangeOnlinePlanDisabled)
        {
            // Only a freshly created ExchangeCommunication account qualifies; a licensed account
            // whose plan is disabled keeps its kind.
            if (stored == ExchangeAccountType.User && exchangeOnlineLicenseAssigned && !exchangeOnlinePlanDisabled)
                return ExchangeAccountType.OnlineMailbox;
            return null;
        }

        /// <summary>
        /// A tenant-wide mailbox listing indexed for per-account lookups — built into a dictionary
        /// once per tenant instead of a linear scan of the list for every account. Mailboxes are
        /// matched by directory object id, then UserPrincipalName, then PrimaryEmailAddress.
        /// </summary>
        public sealed class MailboxIndex
        {
            /// <summary>
            /// All three maps ignore case, so lookups by object id, UPN or address succeed
            /// regardless of how the provider cased them.
            /// </summary>
            private readonly Dictionary<string, ExchangeOnlineMailboxTableItem> _byObjectId = new(StringComparer.OrdinalIgnoreCase);
            private readonly Dictionary<string, ExchangeOnlineMailboxTableItem> _byUpn = new(StringComparer.OrdinalIgnoreCase);
            private readonly Dictionary<string, ExchangeOnlineMailboxTableItem> _bySmtp = new(StringComparer.OrdinalIgnoreCase);

            public MailboxIndex(IEnumerable<ExchangeOnlineMailboxTableItem> mailboxes)
            {
                foreach (var mailbox in mailboxes)
                {
                    Add(_byObjectId, mailbox.ExternalDirectoryObjectId, mailbox);
                    Add(_byUpn, mailbox.UserPrincipalName, mailbox);
                    Add(_bySmtp, mailbox.PrimaryEmailAddress, mailbox);
                    // Count tracks every mailbox returned, including ones with no usable key, so
                    // the empty-listing guard sees the real listing size.
                    Count++;
                }
            }

            /// <summary>Number of mailboxes the provider returned.</summary>
            public int Count { get; }

            /// <summary>Resolves the tenant mailbox matching an account; null when none does.</summary>
            public ExchangeOnlineMailboxTableItem Find(string azureObjectId, string upn, string primarySmtp)
                => Lookup(_byObjectId, azureObjectId) ?? Lookup(_byUpn, upn) ?? Lookup(_bySmtp, primarySmtp);

            /// <summary>
            /// Blank keys are skipped and the first mailbox wins on a duplicate key; TryAdd keeps
            /// later duplicates from throwing or overwriting.
            /// </summary>
            private static void Add(Dictionary<string, ExchangeOnlineMailboxTableItem> map, string key, ExchangeOnlineMailboxTableItem mailbox)
            {
                if (!string.IsNullOrWhiteSpace(key))
                    map.TryAdd(key, mailbox);
            }

            /// <summary>
            /// A blank account identifier never matches, so Find falls through to the next identity
            /// instead of hitting a skipped blank entry.
            /// </summary>
            private static ExchangeOnlineMailboxTableItem Lookup(Dictionary<string, ExchangeOnlineMailboxTableItem> map, string key)
                => string.IsNullOrWhiteSpace(key) || !map.TryGetValue(key, out var mailbox) ? null : mailbox;
        }

        /// <summary>
        /// Outcome of one cycle, kept free of external providers: the listing failure and the log
        /// entry can never drift, because both read the same counters.
        /// </summary>
        public sealed class Summary
        {
            /// <summary>Non-retired accounts examined.</summary>
            public int Examined { get; set; }

            /// <summary>Decisions per "stored->target" transition, for the log entry.</summary>
            public void CountTransition(ExchangeAccountType from, ExchangeAccountType to)
            {
                // Keys use the numeric enum values, e.g. ExchangeCommunication to SharedMailbox
                // becomes "n->m" with their integer codes.
                var key = $"{(int)from}->{(int)to}";
                // First sighting starts at 1; later ones increment, so Decisions always equals the
                // number of CountTransition calls.
                _transitions[key] = _transitions.TryGetValue(key, out var count) ? count + 1 : 1;
            }

            /// <summary>Total retype decisions taken.</summary>
            public int Decisions => _transitions.Values.Sum();

            /// <summary>Decisions suppressed by the organization test mode.</summary>
            public int SkippedTestMode { get; set; }

            /// <summary>Accounts with no identity present in the tenant mailbox index.</summary>
            public int SkippedUnmapped { get; set; }

            /// <summary>Accounts with a sync-pending mailbox — skipped.</summary>
            public int SkippedPending { get; set; }

            /// <summary>True when a provider listing failed.</summary>
            public bool ListFailed { get; set; }

            /// <summary>True when per-account mailbox lookups were abandoned at least once.</summary>
            public bool MailboxLookupFailed { get; set; }

            public override string ToString()
            {
                // An empty map prints "none" so the log line keeps the same shape in cycles with
                // no decisions.
                var transitions = _transitions.Count == 0
                    ? "none"
                    : string.Join(", ", _transitions.Select(t => $"{t.Key}: {t.Value}"));
                return $"examined {Examined} / retype decisions {Decisions} ({transitions}) / " +
                       $"not written (test mode) {SkippedTestMode} / skipped-unmapped {SkippedUnmapped} / " +
                       $"skipped-pending {SkippedPending} / list failed {(ListFailed ? "yes" : "no")} / " +
                       $"lookups stopped {(MailboxLookupFailed ? "yes" : "no")}";
            }

            /// <summary>
            /// Ordinal sorted keys keep the transition list in a stable order from one log entry to
            /// the next.
            /// </summary>
            private readonly SortedDictionary<string, int> _transitions = new(StringComparer.Ordinal);
        }
    }
}
