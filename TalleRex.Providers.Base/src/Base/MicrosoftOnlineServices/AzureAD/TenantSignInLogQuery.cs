/*
 * Describes a sign-in log search and turns it into an OData filter string. ToGraphFilter starts
 * with the two time bounds, appends one clause per set criterion and joins all clauses with and.
 * Quote builds every string literal used in those clauses.
 */
using System.Globalization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class TenantSignInLogQuery
    {
        public DateTimeOffset From { get; set; }
        public DateTimeOffset To { get; set; }
        public string UserPrincipalName { get; set; }
        public string IpAddress { get; set; }
        public string AppDisplayName { get; set; }
        public bool? Succeeded { get; set; }
        public string[] EventTypes { get; set; }

        public static readonly string[] KnownEventTypes = { "interactiveUser", "nonInteractiveUser", "servicePrincipal", "managedIdentity" };

        /// <summary>
        /// Builds a Microsoft Graph OData $filter expression for the sign-in logs. The
        /// createdDateTime range is always included; the other parameters are added when set.
        /// </summary>
        public string ToGraphFilter()
        {
            List<string> range = new List<string>();

            // Both bounds are converted to UTC and formatted with the invariant culture, so a
            // value at +02:00 has its hour moved back by two before the Z is appended; ge and le
            // make both ends inclusive.
            range.Add("createdDateTime ge " + From.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            range.Add("createdDateTime le " + To.UtcDateTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));

            // all is the same list object as range, not a copy, so later clauses follow the two
            // bounds.
            List<string> all = range;

            if (!string.IsNullOrEmpty(this.UserPrincipalName))
            {
                all.Add("userPrincipalName eq " + Quote(this.UserPrincipalName));
            }

            if (!string.IsNullOrEmpty(this.IpAddress))
            {
                all.Add("ipAddress eq " + Quote(this.IpAddress));
            }

            if (!string.IsNullOrEmpty(this.AppDisplayName))
            {
                all.Add("appDisplayName eq " + Quote(this.AppDisplayName));
            }

            // A null Succeeded adds neither clause; true keeps only error code 0, false keeps
            // every other code.
            if (this.Succeeded == true)
            {
                all.Add("status/errorCode eq 0");
            }

            if (this.Succeeded == false)
            {
                all.Add("status/errorCode ne 0");
            }

            // Each entry becomes one lambda clause, so interactiveUser and servicePrincipal yield
            // signInEventTypes/any(t: t eq 'interactiveUser' or t eq 'servicePrincipal'); entries
            // are quoted as given.
            if (this.EventTypes != null && this.EventTypes.Length > 0)
            {
                List<string> typeFilters = new List<string>();
                foreach (string type in this.EventTypes)
                {
                    typeFilters.Add("t eq " + Quote(type));
                }

                all.Add("signInEventTypes/any(t: " + string.Join(" or ", typeFilters) + ")");
            }

            // Joined with and, so every clause must match; the or-list stays grouped inside any().
            return string.Join(" and ", all);
        }

        /// <summary>
        /// Null becomes the empty literal ''; for example it's becomes 'it''s'.
        /// </summary>
        public static string Quote(string value)
        {
            // OData string literals use doubled single-quotes to escape embedded single-quotes.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }
    }
}
