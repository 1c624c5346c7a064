namespace TalleRex.Desktop.Agent.Common.User.Properties
{
    /// <summary>
    /// The user-facing messages of the user-session services.
    /// </summary>
    internal static class Resources
    {
        internal static string NetworkError => "The server cannot be reached. Check the network connection and try again.";
        internal static string MaintenanceMode => "The service is under maintenance. Please try again later.";
        internal static string InvalidCredentials => "The user name or password is not valid.";
        internal static string AllDrivesOccupiedError => "No free drive letter is left for: {0}.";
        internal static string MappingFailedErrorCodeFormat => "Mapping the drive failed with error code {0}.";
    }
}
