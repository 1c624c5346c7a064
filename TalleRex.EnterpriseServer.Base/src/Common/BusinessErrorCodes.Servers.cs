namespace TalleRex.EnterpriseServer.Base.Common
{
    public static partial class BusinessErrorCodes
    {
        // servers (ServerController)
        public const int ERROR_SERVER_NOT_FOUND = -601;
        public const int ERROR_CONFIGURATION_SERVER_NOT_AVAILABLE = -602;
        public const int ERROR_DOMAIN_NOT_FOUND = -603;
        public const int ERROR_DNS_SERVICE_NOT_FOUND = -604;
        public const int ERROR_DNS_ZONE_NOT_FOUND = -605;
    }
}
