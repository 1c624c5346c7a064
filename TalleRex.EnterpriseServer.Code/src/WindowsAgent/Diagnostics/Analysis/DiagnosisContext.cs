using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis
{
    /// <summary>
    /// The names that describe who runs a diagnosis and who provides the monitoring agent, resolved
    /// once from the acting provider's policy.
    ///
    /// This is deliberately a separate object from <see cref="DeviceContext"/>: the device's facts are
    /// properties of the device, the naming is a property of the deployment, and one can change without
    /// the other.
    /// </summary>
    public sealed class DiagnosisContext
    {
        public const string DefaultCompany = "the managed service provider";
        public const string DefaultAgentName = "the monitoring agent";
        public const string DefaultProcessPattern = "TalleRex.Desktop.Agent.*";

        /// <summary>
        /// Every raw value is null here, so each accessor falls back to its neutral default and no
        /// products are listed.
        /// </summary>
        public static DiagnosisContext Unknown { get; } = new DiagnosisContext(null, null, null, Array.Empty<string>());

        private DiagnosisContext(string companyName, string agentProductName,
                                 string agentProcessPattern, IReadOnlyList<string> managedProducts)
        {
            CompanyName = companyName;
            AgentProductName = agentProductName;
            AgentProcessPattern = agentProcessPattern;
            ManagedProducts = managedProducts;
        }

        /// <summary>Null when the provider has not set it.</summary>
        public string CompanyName { get; }
        public string AgentProductName { get; }
        public string AgentProcessPattern { get; }
        public IReadOnlyList<string> ManagedProducts { get; }

        /// <summary>
        /// These accessors never return null; callers that need to know whether a value was
        /// configured use the raw properties.
        /// </summary>
        public string Company => CompanyName ?? DefaultCompany;
        public string AgentName => AgentProductName ?? DefaultAgentName;
        public string ProcessPattern => AgentProcessPattern ?? DefaultProcessPattern;

        /// <summary>
        /// Builds the context from raw BOT policy values. The managed-products value is a newline- or
        /// comma-separated list because it is stored against that one policy field.
        /// </summary>
        public static DiagnosisContext From(string companyName, string agentProductName,
                                            string agentProcessPattern, string managedProducts)
        {
            // For example, "Office, office\nVPN ,," becomes ["Office", "VPN"]: blanks are dropped
            // and the first spelling of a case-insensitive duplicate is kept.
            List<string> products = (managedProducts ?? string.Empty)
                .Split(new[] { '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            // Blank or whitespace-only names become null so that the neutral defaults apply
            // instead of empty text.
            return new DiagnosisContext(
                Clean(companyName), Clean(agentProductName), Clean(agentProcessPattern), products);
        }

        /// <summary>
        /// Describes the provider, its agent and any managed products; neutral wording is used for
        /// whatever is not configured.
        /// </summary>
        public string Render()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Capitalise(Company)).Append(" is running this diagnosis. It also provides ").Append(AgentName)
              .Append(" - the monitoring agent that collected this bundle, whose processes are named ")
              .Append(ProcessPattern).Append(" - and the platform behind it.");

            // The sentence is left out entirely when the list is empty rather than rendered with
            // no products.
            if (ManagedProducts.Count > 0)
                sb.Append(' ').Append(Capitalise(Company)).Append(" also manages these products on the machine: ")
                  .Append(string.Join(", ", ManagedProducts)).Append('.');

            // This text refers to rule numbering defined outside this class, so it must stay in
            // step with that numbering.
            sb.Append(" Report problems in all of them exactly as you would any other software's; what changes is who acts on them (rule 19).");
            return sb.ToString();
        }

        /// <summary>
        /// Only the first character is upper-cased, so "the managed service provider" renders as
        /// "The managed service provider" at the start of a sentence.
        /// </summary>
        private static string Capitalise(string value)
            => value.Length == 0 ? value : char.ToUpperInvariant(value[0]) + value.Substring(1);

        private static string Clean(string value)
            => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }

    public static class DiagnosisContextResolver
    {
        /// <summary>
        /// Resolved from the branding and BOT policies of the user the engine acts on behalf of.
        /// </summary>
        public static DiagnosisContext Resolve(int userId, Defer<IUserController> userController)
        {
            // Any failure reading either policy yields neutral wording for all fields, not a
            // partial context.
            try
            {
                UserSettings branding = userController.Value
                    .GetUserSettingsBehalfOfUser(userId, UserSettings.BRANDING_POLICY);
                UserSettings bot = userController.Value
                    .GetUserSettingsBehalfOfUser(userId, UserSettings.BOT_POLICY);

                // A missing policy object gives null for its fields, which then fall back to the
                // defaults.
                return DiagnosisContext.From(
                    branding?[UserSettings.BRANDING_POLICY_COMPANY_NAME],
                    bot?[UserSettings.BOT_POLICY_DIAGNOSTICS_AGENT_PRODUCT_NAME],
                    bot?[UserSettings.BOT_POLICY_DIAGNOSTICS_AGENT_PROCESS_PATTERN],
                    bot?[UserSettings.BOT_POLICY_DIAGNOSTICS_MANAGED_PRODUCTS]);
            }
            catch (Exception ex)
            {
                global::TalleRex.Base.Log.Log.WriteWarning($"Could not read the diagnosis context for user {userId}: {ex.Message}. " +
                                 "Using neutral wording.");
                return DiagnosisContext.Unknown;
            }
        }
    }
}
