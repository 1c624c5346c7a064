/*
 * Declares an attribute that reuses the providers' AutoDataContractAttribute unchanged under this
 * namespace, and a class of named integer success codes.
 */
namespace TalleRex.EnterpriseServer
{
    public class AutoDataContractAttribute : TalleRex.Providers.AutoDataContractAttribute { }

    public class BusinessSuccessCodes
    {
        public const int SUCCESS_BUT_PEER_PASSWORD_EXPIRED = 101;
        public const int SUCCESS_TWO_FACTOR_REQUIRED = 102;
        public const int SUCCESS_BUT_PEER_SHOULD_CHANGE_PASSWORD = 103;
        public const int SUCCESS_BUT_PEER_INVITATION_EXPIRED = 104;
        public const int SUCCESS_BUT_PEER_WANTS_RESET_PASSWORD = 105;
        public const int SUCCESS_IS_FIRST_INSTALL = 106;
        public const int LOGIN_SUCCESS_BUT_EXTERNAL_LOGIN_ASSOCIATION_REQUIRED = 107;
        public const int SUCCESS_BUT_USER_SHOULD_CHANGE_PASSWORD = 108;
        /// <summary>
        /// Values run from 101 to 108, then 201, and each is distinct, so a check against one
        /// constant matches only that case.
        /// </summary>
        public const int SUCCESS_O365_ASSIGNING_LICENSE = 201;
    }
}
