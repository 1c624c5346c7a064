namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// The codes the checks name. SecurityContext.CheckAccount gives -103 (cancelled) and -104 (pending);
    /// the other numbers are only required to be distinct and negative (callers test result &lt; 0 and
    /// map a code back to its name with GetName), grouped by area; -105, -107, -112, -300, -303 and -304
    /// are the literal codes CheckAccount and CheckPackage return without a name.
    /// </summary>
    public static partial class BusinessErrorCodes
    {
        public const int OK = 0;
        public const int ERROR_USER_ACCOUNT_CANCELLED = -103;
        public const int ERROR_USER_ACCOUNT_PENDING = -104;

        // user and sign-in
        public const int CHANGE_USER_FAIL_IVNITATION_EXPIRED = -101;
        public const int ERROR_CANT_CHANGE_EXTERNALLOGINASSOCIATION = -102;
        public const int ERROR_ONLY_EXTERNAL_LOGIN = -106;
        public const int ERROR_PASSWORD_EXPIRED = -108;
        public const int ERROR_REQUIRE_EXTERNAL_LOGIN = -109;
        public const int ERROR_USER_ACCESS_DENIED = -110;
        public const int ERROR_USER_ACCOUNT_DISABLED = -111;
        public const int ERROR_USER_ACCOUNT_LOCKED = -113;
        public const int ERROR_USER_ALREADY_EXISTS = -114;
        public const int ERROR_USER_CHANGE_PASSWORD_CONFIRM = -115;
        public const int ERROR_USER_CHANGE_PASSWORD_SAME_AS_REMEMBERED_PASSWORD = -116;
        public const int ERROR_USER_DEMO_ACCOUNT = -117;
        public const int ERROR_USER_DISABLED = -118;
        public const int ERROR_USER_DUPLICATE = -119;
        public const int ERROR_USER_EXPIRED_RESET_CODE = -120;
        public const int ERROR_USER_EXTERNAL_LOGIN_REQUIRED = -121;
        public const int ERROR_USER_HAS_SUBORDINATES = -122;
        public const int ERROR_USER_INCORRECT_RESET_CODE = -123;
        public const int ERROR_USER_INVITATION_CODE_IS_UNCORRECT = -124;
        public const int ERROR_USER_INVITATION_IS_NOT_EXIST = -125;
        public const int ERROR_USER_INVITE_REQUIRED = -126;
        public const int ERROR_USER_IN_GROUP_ALREADY_EXISTS = -127;
        public const int ERROR_USER_LOCKEDOUT = -128;
        public const int ERROR_USER_MUST_CHANGE_PASSWORD = -129;
        public const int ERROR_USER_NOT_FOUND = -130;
        public const int ERROR_USER_NOT_ROLE = -131;
        public const int ERROR_USER_NO_PASSWORD_SPECIFIED = -132;
        public const int ERROR_USER_PASSWORD_HISTORY = -133;
        public const int ERROR_USER_PEERROLE_ADD_ACCESS = -134;
        public const int ERROR_USER_PEERROLE_DUPLICATE = -135;
        public const int ERROR_USER_REQUIRE_ACTIVE_DIRECTORY_LOGIN = -136;
        public const int ERROR_USER_SPECIFY_USERNAME = -137;
        public const int ERROR_USER_VERIFICATION_CODE_EXPIRED = -138;
        public const int ERROR_USER_WRONG_ACTIVE_DIRECTORY_PASSWORD = -139;
        public const int ERROR_USER_WRONG_OR_EXPIRED_CODE = -140;
        public const int ERROR_USER_WRONG_PASSWORD = -141;
        public const int ERROR_USER_WRONG_USERNAME = -142;
        public const int USER_PASSWORD_EXPIRED = -143;
        public const int WARN_USER_INVITATION_IS_EXPIRED = -144;

        // access
        public const int AccessDenied = -201;
        public const int AccessDeniedNoChannel = -202;
        public const int AccessDeniedNoPerms = -203;
        public const int AccessDeniedWrongAccountType = -204;
        public const int ERROR_INSUFFICIENT_PRIVILEGES = -205;
        public const int ERROR_IP_REJECTED_ADMIN = -206;
        public const int ERROR_NO_ACCESS_RIGHTS = -207;
        public const int ERROR_REJECTED_IP_ADDRESS = -208;
        public const int E_EC_InsufficientPermissions = -209;

        // peers and roles
        public const int ERROR_PEER_INVITATION_EXPIRED = -401;
        public const int ERROR_PEER_INVITATION_IS_NOT_EXIST = -402;
        public const int ERROR_PEER_INVITE_REQUIRED = -403;
        public const int ERROR_PEER_REINVITE_REQUIRED = -404;
        public const int ERROR_PEER_ROLENAME_EXISTS = -405;
        public const int ERROR_RESELLER_DELETE_HAS_USERS = -406;
        public const int ERROR_ROLE_NOT_FOUND = -407;
        public const int ERROR_ROLE_NO_GLOBAL_TEMPLATE = -408;
        public const int ERROR_ROLE_TEMPLATE_NOT_FOUND = -409;
        public const int ERROR_ROLE_TEMPLATE_NOT_VISIBLE = -410;
        public const int ERROR_ROLE_TEMPLATE_STILL_FOLLOWED = -411;
        public const int WARN_PEER_INVITATION_IS_EXPIRED = -412;

        // plans, settings and organizations
        public const int ERROR_AZURE_ENTITLEMENT_CANCEL_FAILED = -501;
        public const int ERROR_AZURE_ENTITLEMENT_CANCEL_INCOMPLETE = -502;
        public const int ERROR_EMPTY_SETTINGS = -503;
        public const int ERROR_O365_GROUPS_LIMIT_EXCEEDED = -504;
        public const int ERROR_ORGANIZATION_NOTIFY_LETTER_EMPTY_BODY = -505;
        public const int ERROR_ORGANIZATION_O365_GROUP_LIMIT = -506;
        public const int ERROR_PLAN_CATEGORY_INTERNAL_ERROR = -507;
        public const int ERROR_PLAN_CATEGORY_RECURSION = -508;
        public const int ERROR_PLAN_SUBSCRIPTIONS_EXISTS = -509;
        public const int ERROR_TEAMS_USER_PLAN_ASSIGNED_TO_USERS = -510;
        public const int ERROR_TEAMS_USER_PLAN_IS_DEFAULT = -511;
        public const int SETTINGS_HAS_ITEM = -512;

        // ecommerce
        public const int ERROR_CANT_DELETE_PRODUCT_ALREADY_IN_USE = -1001;
        public const int ERROR_CLIENT_IS_DEFAULT_INVOICE_TERM = -1002;
        public const int ERROR_CLIENT_IS_INVOICE_TERM_USED_IN_CREDIT_LIMIT_POLICY = -1003;
        public const int ERROR_CLIENT_PRODUCT_CATEGORY_CYCLED = -1004;
        public const int ERROR_CLIENT_PRODUCT_CLIENT_HAS_SUBCATEGORIES = -1005;
        public const int ERROR_ECOMMERCE_BALANCE_REPORT_GENERATION_NOT_ALLOWED = -1006;
        public const int ERROR_ECOMMERCE_DOMAIN_QUANTITY_IS_ZERO = -1007;
        public const int ERROR_ECOMMERCE_INTERVALS_SHOULD_BE_UNIQUE = -1008;
        public const int ERROR_ECOMMERCE_INVALID_PLAN_NOT_UNIQUE_NAMES = -1009;
        public const int ERROR_ECOMMERCE_INVALID_PLAN_NOT_UNIQUE_TERMS = -1010;
        public const int ERROR_ECOMMERCE_MAX_DOMAINS_EXCEEDED = -1011;
        public const int ERROR_ECOMMERCE_NAMES_SHOULD_BE_UNIQUE = -1012;
        public const int ERROR_ECOMMERCE_NOT_OWNER = -1013;
        public const int ERROR_ECOMMERCE_NO_FLAT_PRICE_DEFINED = -1014;
        public const int ERROR_ECOMMERCE_NO_PRODUCT_PRICES_DEFINED = -1015;
        public const int ERROR_ECOMMERCE_PLAN_END_QUANTITY_IS_NOT_CORRESPOND_START_QUANTITY = -1016;
        public const int ERROR_ECOMMERCE_PLAN_QUANTITIES_OVERLAPS = -1017;
        public const int ERROR_ECOMMERCE_PRICES_REQUIRED = -1018;
        public const int ERROR_ECOMMERCE_PRICE_CANNOT_BE_EMPTY = -1019;
        public const int ERROR_ECOMMERCE_PRICE_INTERVALS_NOT_DEFINED = -1020;
        public const int ERROR_ECOMMERCE_QUANTITY_INTERVAL_OVERLAP = -1021;
        public const int ERROR_ECOMMERCE_QUANTITY_INTERVAL_OVERLAP_EMPTY = -1022;
        public const int ERROR_ECOMMERCE_QUANTITY_INTERVAL_REQUIRED = -1023;
        public const int ERROR_ECOMMERCE_SUBSCRIPTION_HAS_ACTIVE_AZURE = -1024;
        public const int ERROR_ECOMMERCE_USER_HASNT_PERMISSION = -1025;
        public const int ERROR_INVOICE_TERM_LINK_SERTTINGS = -1026;
        public const int ERROR_INVOICE_TERM_WAS_DEFAULT = -1027;

        // backup and restore
        public const int ERROR_BACKUP_SIGNATURE_INVALID = -1101;

        // spaces and add-ons
        public const int ERROR_PACKAGE_ADDON_EXCEEDS_QUOTA = -1201;
    }
}
