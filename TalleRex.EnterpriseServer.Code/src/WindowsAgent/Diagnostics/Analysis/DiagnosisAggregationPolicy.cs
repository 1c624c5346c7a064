using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// How a broad collection is split before it reaches the model.
    /// </summary>
    public sealed class DiagnosisAggregationPolicy
    {
        /// <summary>
        /// The smallest group size used when no policy overrides it.
        /// </summary>
        public const int DefaultMinGroupSize = 3;

        /// <summary>
        /// Zero means aggregation is off; From never builds a negative value, so any instance holds
        /// zero or a positive floor.
        /// </summary>
        public int MinGroupSize { get; }

        public bool AggregationEnabled => MinGroupSize > 0;

        private DiagnosisAggregationPolicy(int minGroupSize) => MinGroupSize = minGroupSize;

        /// <summary>
        /// Zero and negative input both collapse to the shared Disabled instance rather than a new
        /// object.
        /// </summary>
        public static DiagnosisAggregationPolicy From(int minGroupSize) => minGroupSize > 0
            ? new DiagnosisAggregationPolicy(minGroupSize)
            : Disabled;

        public static readonly DiagnosisAggregationPolicy Default
            = new DiagnosisAggregationPolicy(DefaultMinGroupSize);

        public static readonly DiagnosisAggregationPolicy Disabled
            = new DiagnosisAggregationPolicy(0);
    }

    /// <summary>
    /// Reads the aggregation floor from Bot policy and applies the providers-own-BOT inheritance
    /// rule.
    ///
    /// There are two BOT policies to consult: the platform admin's (user id 1) and the acting
    /// user's own. The acting user's setting wins; otherwise the platform policy is inherited.
    /// </summary>
    public static class DiagnosisAggregationPolicyResolver
    {
        private const int PlatformAdminUserId = 1;

        public static async Task<DiagnosisAggregationPolicy> ResolveAsync(
            int userId, Defer<IUserController> userController)
        {
            // The acting user's own non-zero setting wins outright, even a negative one that
            // disables aggregation.
            int? own = TryGetOverride(userId, userController);
            if (own != null) return DiagnosisAggregationPolicy.From(own.Value);

            // The platform admin has no level above it to inherit from, so its lookup is not
            // repeated.
            if (userId != PlatformAdminUserId)
            {
                int? platform = TryGetOverride(PlatformAdminUserId, userController);
                if (platform != null) return DiagnosisAggregationPolicy.From(platform.Value);
            }

            // Nothing here is awaited, so this only keeps the method asynchronous in signature.
            await Task.CompletedTask;
            return DiagnosisAggregationPolicy.Default;
        }

        /// <summary>
        /// An unset or zero value is "no override at this policy level" and inherits; a negative
        /// value is treated as zero, which disables aggregation.
        /// </summary>
        private static int? TryGetOverride(int userId, Defer<IUserController> userController)
        {
            try
            {
                int value = userController.Value
                    .GetUserSettingsBehalfOfUser(userId, UserSettings.BOT_POLICY)
                    ?.GetInt(UserSettings.BOT_POLICY_DIAGNOSTICS_AGGREGATION_MIN_COUNT, 0) ?? 0;

                // For example, 0 gives null (inherit), -5 gives 0 (disabled) and 4 gives 4.
                return value == 0 ? null : Math.Max(0, value);
            }
            catch (Exception ex)
            {
                global::TalleRex.Base.Log.Log.WriteWarning($"Could not read the diagnostics aggregation policy for user {userId}: " +
                                 $"{ex.Message}. Falling back to the default.");
                // A failed read is treated like an unset value, so the next policy level or the
                // default still applies.
                return null;
            }
        }
    }
}
