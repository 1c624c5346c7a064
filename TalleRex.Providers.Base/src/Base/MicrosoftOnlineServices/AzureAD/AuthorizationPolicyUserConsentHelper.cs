/*
 * Converts between the permissionGrantPoliciesAssigned strings of an authorization policy and the
 * AuthorizationPolicyUserConsent enum, in both directions. MapFromGraph reads a policy list into
 * one enum value. MapToGraph turns an enum value into a single policy string, or null.
 * UpdatePermissionGrantPoliciesAssigned calls MapToGraph and replaces only the entries that begin
 * with the managePermissionGrantsForSelf. prefix, keeping every other entry in its original order.
 * All three methods are static and share only the string constants.
 */
using System;
using System.Linq;


namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class AuthorizationPolicyUserConsentHelper
    {
        /// <summary>
        /// Any entry starting with this prefix counts as a self-consent policy, and every method
        /// matches it case-insensitively.
        /// </summary>
        private const string ManagePermissionGrantsForSelfPrefix = "managePermissionGrantsForSelf.";
        private const string ManagePermissionGrantsForSelfLow = "managePermissionGrantsForSelf.microsoft-user-default-low";
        private const string ManagePermissionGrantsForSelfRecommended = "managePermissionGrantsForSelf.microsoft-user-default-recommended";

        /// <summary>
        /// Maps permissionGrantPoliciesAssigned values to the consent value we treat as supported.
        /// </summary>
        public static AuthorizationPolicyUserConsent MapFromGraph(string[] permissionGrantPoliciesAssigned)
        {
            // A null or empty list means no self-consent policy is assigned.
            if (permissionGrantPoliciesAssigned == null || permissionGrantPoliciesAssigned.Length == 0)
            {
                return AuthorizationPolicyUserConsent.DoNotAllowUserConsent;
            }

            var hasLegacyPolicy = permissionGrantPoliciesAssigned.Any(x => x.StartsWith(ManagePermissionGrantsForSelfPrefix, StringComparison.OrdinalIgnoreCase));

            if (!hasLegacyPolicy)
            {
                return AuthorizationPolicyUserConsent.DoNotAllowUserConsent;
            }

            // The low-impact policy is checked before the recommended one, so a list that holds
            // both maps to AllowUserConsentLowImpact.
            if (permissionGrantPoliciesAssigned.Any(x => string.Equals(x, ManagePermissionGrantsForSelfLow, StringComparison.OrdinalIgnoreCase)))
            {
                return AuthorizationPolicyUserConsent.AllowUserConsentLowImpact;
            }

            if (permissionGrantPoliciesAssigned.Any(x => string.Equals(x, ManagePermissionGrantsForSelfRecommended, StringComparison.OrdinalIgnoreCase)))
            {
                return AuthorizationPolicyUserConsent.MicrosoftManagedRecommended;
            }

            // Reached when a prefixed entry exists but matches neither known policy, for example
            // "managePermissionGrantsForSelf.other". The message lists every entry in the input.
            throw new System.InvalidOperationException("Cannot map the following permissionGrantPoliciesAssigned to a known AuthorizationPolicyUserConsent: [" + string.Join(", ", permissionGrantPoliciesAssigned) + "]");
        }

        /// <summary>
        /// Maps the consent value we track back to the policy ID Graph expects.
        /// </summary>
        public static string MapToGraph(AuthorizationPolicyUserConsent consent)
        {
            switch (consent)
            {
                case AuthorizationPolicyUserConsent.DoNotAllowUserConsent:
                    // Null means no self-consent entry is written, so
                    // UpdatePermissionGrantPoliciesAssigned returns only the entries that lack the
                    // prefix.
                    return null;

                case AuthorizationPolicyUserConsent.AllowUserConsentLowImpact:
                    return ManagePermissionGrantsForSelfLow;

                case AuthorizationPolicyUserConsent.MicrosoftManagedRecommended:
                    return ManagePermissionGrantsForSelfRecommended;

                default:
                    throw new InvalidOperationException($"Cannot map the AuthorizationPolicyUserConsent value '{consent}' to permissionGrantPoliciesAssigned.");
            }
        }

        /// <summary>
        /// Updates the existing assigned policies so we only swap the supported consent IDs.
        /// </summary>
        public static string[] UpdatePermissionGrantPoliciesAssigned(string[] permissionGrantPoliciesAssigned, AuthorizationPolicyUserConsent consent)
        {
            // Removes every prefixed entry first, so the result holds at most one self-consent
            // policy. A null input is treated as empty. For example, ["a",
            // "managePermissionGrantsForSelf.microsoft-user-default-low"] with
            // MicrosoftManagedRecommended becomes ["a",
            // "managePermissionGrantsForSelf.microsoft-user-default-recommended"].
            var updated = (permissionGrantPoliciesAssigned ?? Array.Empty<string>()).Where(x => !x.StartsWith(ManagePermissionGrantsForSelfPrefix, StringComparison.InvariantCultureIgnoreCase)).ToArray();
            var mapped = MapToGraph(consent);

            if(string.IsNullOrWhiteSpace(mapped))
            {
                return updated;
            }

            // The mapped policy is appended after the entries that were kept.
            return updated.Concat(new[] { mapped }).ToArray();
        }
    }
}
