/*
 * Builds a username of at most 20 characters for a peer from first name, last name and customer
 * alias, then makes it unique against existing users. Each part is reduced to letters a to z,
 * digits, dots, hyphens and underscores, and the three parts are joined with underscores and
 * shortened to fit. The user controller is then asked whether the name exists, and numeric
 * suffixes 1, 2, 3 and so on are tried until a free one is found. Only GenerateUniqueUsernameAsync
 * is public; the private methods are the steps it runs in that order.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.Users
{
    public class PeerUsernameGenerator
    {
        private readonly IUserController _userController;
        /// <summary>
        /// The cap applies both to the joined base name and to each suffixed candidate tried for
        /// uniqueness.
        /// </summary>
        private const int MaxUsernameLength = 20;

        public PeerUsernameGenerator(IUserController userController)
        {
            _userController = userController;
        }

        public async Task<string> GenerateUniqueUsernameAsync(string firstName, string lastName, string customerAlias, int customerId)
        {
            string cleanFirstName = SanitizeNameComponent(firstName);
            string cleanLastName = SanitizeNameComponent(lastName);
            string cleanCustomerAlias = SanitizeCustomerAlias(customerAlias, customerId);

            string baseUsername = BuildBaseUsername(cleanFirstName, cleanLastName, cleanCustomerAlias);

            return await EnsureUniquenessAsync(baseUsername);
        }

        /// <summary>
        /// Trace: "  Mary Ann-Lee!" becomes "__Mary_Ann-Lee!", loses "!", is lowered, has its
        /// underscore run collapsed to "_mary_ann-lee" and is trimmed to "mary_ann-lee". Null,
        /// blank, or input that the filter empties (such as "!!!") yields "user".
        /// </summary>
        private static string SanitizeNameComponent(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return "user";

            // Remove diacritical marks
            string normalized = RemoveDiacritics(name);

            // Replace spaces with underscores
            normalized = normalized.Replace(' ', '_');

            // Remove all characters except: a-z (case insensitive), 0-9, ., _, -
            normalized = Regex.Replace(normalized, @"[^a-z0-9._\-]", "", RegexOptions.IgnoreCase);

            // Convert to lowercase
            normalized = normalized.ToLowerInvariant();

            // Remove consecutive underscores
            normalized = Regex.Replace(normalized, @"_+", "_");

            // Remove leading and trailing underscores
            normalized = normalized.Trim('_');

            // Return result or fallback
            return !string.IsNullOrEmpty(normalized) ? normalized : "user";
        }

        /// <summary>
        /// A blank alias with customer id 42 gives "cust42". A non-blank alias follows the name
        /// rules, so an alias made only of removed characters becomes "user", not the cust form.
        /// </summary>
        private static string SanitizeCustomerAlias(string customerAlias, int customerId)
        {
            if (!string.IsNullOrWhiteSpace(customerAlias))
                return SanitizeNameComponent(customerAlias);

            // Fallback to format "custXXX" if no alias
            return $"cust{customerId}";
        }

        /// <summary>
        /// FormD splits "é" into "e" plus a combining mark, and the marks are dropped, so "José"
        /// becomes "Jose". Letters with no decomposition, such as "ø", survive here and are removed
        /// later by the character filter.
        /// </summary>
        private static string RemoveDiacritics(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            // Normalize to decompose diacritical marks from letters
            string normalized = text.Normalize(NormalizationForm.FormD);

            StringBuilder sb = new StringBuilder();

            foreach (char c in normalized)
            {
                // Filter out diacritical marks (combining characters)
                var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
                if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }

            // Normalize back to composed form
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Example: "christopher", "johnson", "acme" joins to 24 characters; 15 are left for the
        /// names (20 - 4 - 1), so the result is "christopher_joh_acme", exactly 20.
        /// </summary>
        private static string BuildBaseUsername(string firstName, string lastName, string customerAlias)
        {
            // Format: firstName_lastName_customerAlias
            string username = $"{firstName}_{lastName}_{customerAlias}";

            // Check length and truncate if necessary
            if (username.Length > MaxUsernameLength)
            {
                // Try to shorten first name and last name, keeping customerAlias intact
                int maxNameLength = MaxUsernameLength - customerAlias.Length - 1; // -1 for underscore

                // An alias of 19 or more characters leaves no room, so the else branch cuts the
                // whole joined string to 20, which can cut into the alias.
                if (maxNameLength > 0)
                {
                    string combinedNames = $"{firstName}_{lastName}";

                    if (combinedNames.Length > maxNameLength)
                    {
                        // Trimming keeps a cut that ends on the separator from producing a double
                        // underscore: "anna_smith" cut to 5 gives "anna_", then "anna".
                        combinedNames = combinedNames.Substring(0, maxNameLength).TrimEnd('_');
                    }

                    username = $"{combinedNames}_{customerAlias}";
                }
                else
                {
                    // If even customer alias is too long, truncate everything
                    username = username.Substring(0, MaxUsernameLength).TrimEnd('_');
                }
            }

            return username;
        }

        /// <summary>
        /// The suffix is appended with no separator and always to the original base, never to the
        /// previous candidate.
        /// </summary>
        private async Task<string> EnsureUniquenessAsync(string baseUsername)
        {
            string username = baseUsername;
            int counter = 1;

            // Check uniqueness
            while (await Task.Run(() => UserExists(username)))
            {
                // Append numeric suffix
                string suffix = counter.ToString(CultureInfo.InvariantCulture);

                // Check if truncation needed
                int maxBaseLength = MaxUsernameLength - suffix.Length;
                // If "christopher_joh_acme" is taken, the base is cut to 19 for suffix "1", giving
                // "christopher_joh_acm1"; from counter 10 onward it is cut to 18.
                string truncatedBase = baseUsername.Length > maxBaseLength
                    ? baseUsername.Substring(0, maxBaseLength).TrimEnd('_')
                    : baseUsername;

                username = truncatedBase + suffix;
                counter++;
            }

            return username;
        }

        /// <summary>
        /// The check is synchronous and runs through Task.Run in the loop above; an exception from
        /// the controller ends the whole generation.
        /// </summary>
        private bool UserExists(string username)
        {
            return _userController.UserExists(username);
        }
    }
}
