/*
 * Static password-policy checks, each returning true when the value is acceptable. The
 * EMPTY_PASSWORD sentinel passes every check. The three complexity checks also pass whenever
 * complexity is disabled; otherwise they count regex matches against a minimum.
 */
using System.Text.RegularExpressions;

namespace TalleRex.Portal.Code.Helpers
{
    public class PasswordHelper
    {
        public string Position { get; set; } = "right";
        public const string EMPTY_PASSWORD = "D)n!_Pr$";
        public const int MIN_PASSWORD_LENGTH = 1;

        public static bool IsCorrectLength(string value, int minimumLength)
        {
            // With a minimum of 8, a 7-character value fails unless it equals the sentinel.
            return value == EMPTY_PASSWORD || !(value.Length < minimumLength);
        }

        public static bool IsRequireNumbers(string value, int minimumNumbers, bool complexivityEnabled)
        {
            return value == EMPTY_PASSWORD || ValidatePattern("(\\d)", value, minimumNumbers) || !complexivityEnabled;
        }

        public static bool IsRequireUppercase(string value, int minimumUppercase, bool complexivityEnabled)
        {
            return value == EMPTY_PASSWORD || ValidatePattern("([A-Z])", value, minimumUppercase) || !complexivityEnabled;
        }

        public static bool IsRequireSymbols(string value, int minimumSymbols, bool complexivityEnabled)
        {
            // The class \W plus underscore counts non-word characters and underscores as symbols,
            // so "a_b!" has 2 symbols.
            return value == EMPTY_PASSWORD || ValidatePattern(@"([\W_])", value, minimumSymbols) || !complexivityEnabled;
        }

        private static bool ValidatePattern(string regexp, string val, int minimumNumber)
        {
            // The value meets the rule when its match count reaches the minimum, so a minimum of 0
            // or less always passes.
            return Regex.Matches(val, regexp).Count >= minimumNumber;
        }
    }
}
