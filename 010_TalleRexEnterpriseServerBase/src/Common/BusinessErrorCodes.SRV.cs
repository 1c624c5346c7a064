namespace TalleRex.EnterpriseServer.Base.Common
{
    public static partial class BusinessErrorCodes
    {
        // servers (SRV s13: ServerController)
        public const int ERROR_SERVER_NOT_FOUND = -601;
        public const int ERROR_CONFIGURATION_SERVER_NOT_AVAILABLE = -602;
    }
}
