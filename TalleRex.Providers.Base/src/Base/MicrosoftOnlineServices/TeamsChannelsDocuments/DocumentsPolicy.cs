/*
 * Settings for a customer's Teams documents area, plus helpers that turn stored string values into
 * typed settings. Each helper returns a fixed default when the value is null, empty or whitespace;
 * otherwise it parses the value or passes it through unchanged.
 */
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public class DocumentsPolicy
    {
        public bool DocumentsEnabled { get; set; }
        public TeamTypePermission NewTeamTypePermission { get; set; }
        public bool HideNewTeamFromAddressLists { get; set; }
        public string NewTeamNamePrefix { get; set; }
        public string NewTeamChannelName { get; set; }
    }

    public static class DocumentsPolicyHelper
    {
        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any case and with surrounding whitespace.
        /// It throws FormatException for anything else, such as "1".
        /// </summary>
        public static Boolean GetValueOrDefaultDocumentsEnabled(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? false : Convert.ToBoolean(value);
        }
        public static TeamTypePermission GetValueOrDefaultNewTeamTypePermission(string value)
        {
            // Enum.Parse here is case-sensitive and throws for a name not in TeamTypePermission; a
            // blank value yields Public.
            return string.IsNullOrWhiteSpace(value) ? TeamTypePermission.Public : (TeamTypePermission)Enum.Parse(typeof(TeamTypePermission), value);
        }
        public static Boolean GetValueOrDefaultHideNewTeamFromAddressLists(string value)
        {
            // Unlike DocumentsEnabled, a blank value defaults to true here.
            return string.IsNullOrWhiteSpace(value) ? true : Convert.ToBoolean(value);
        }
        public static string GetValueOrDefaultNewTeamNamePrefix(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "Customer-" : value;
        }
        public static string GetValueOrDefaultNewTeamNamePrefixServerAdmin(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "ServerAdmin-" : value;
        }
        public static string GetValueOrDefaultNewTeamChannelName(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "Customer Documents" : value;
        }
        public static string GetValueOrDefaultNewTeamChannelNameServerAdmin(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "ServerAdmin Documents" : value;
        }
    }
}
