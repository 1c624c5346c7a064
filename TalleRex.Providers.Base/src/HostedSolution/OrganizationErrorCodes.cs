/*
 * Defines string error code constants for organization operations. Both values carry a LOCATION_
 * prefix that their constant names lack.
 */
namespace TalleRex.Providers.HostedSolution
{
    public class OrganizationErrorCodes
    {
        public const string CANNOT_ADD_IP_ADDRESSES_TO_DATABASE = "LOCATION_CANNOT_ADD_IP_ADDRESSES_TO_DATABASE";
        public const string CANNOT_DELLOCATE_EXTERNAL_ADDRESSES = "LOCATION_CANNOT_DELLOCATE_EXTERNAL_ADDRESSES";
    }
}
