/*
 * Templates that take a subscription id as {0} and a policy name as {1}; the read and update paths
 * are identical and use the same preview api-version.
 */
namespace TalleRex.Providers.o365.Api.Constants
{
    public class SecurityPolicyUrls
    {
        public const string GetSubscriptionPolicyBySubscriptionIdAndPolicyName = "subscriptions/{0}/providers/microsoft.Security/policies/{1}?api-version=2015-06-01-preview";
        public const string UpdateSubscriptionPolicy = "subscriptions/{0}/providers/microsoft.Security/policies/{1}?api-version=2015-06-01-preview";
    }
}
