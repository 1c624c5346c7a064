using System.Globalization;
using System.Resources;

#nullable enable

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles
{
    /// <summary>
    /// Localized texts of the user roles; a missing key falls back to the key itself.
    /// </summary>
    internal static class UserRolesTexts
    {
        private static readonly ResourceManager Manager = new ResourceManager("TalleRex.EnterpriseServer.Code.HostedSolution.UserRoles.UserRolesTexts", typeof(UserRolesTexts).Assembly);

        public static string Get(string key, params object[] args)
        {
            // A key with no resource returns the key itself, so a missing text shows its key
            // instead of failing.
            var text = Manager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
            // Without arguments the text is not passed through string.Format, so braces in it need
            // no escaping.
            return args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
        }

        public static string? TryGet(string key)
        {
            // Returns null for a missing key, letting the caller tell a missing text from a
            // present one.
            return Manager.GetString(key, CultureInfo.CurrentUICulture);
        }
    }
}
