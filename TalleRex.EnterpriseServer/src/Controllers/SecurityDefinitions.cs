using TalleRex.Base.Access;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// The peer permissions that secure the server, IP address, domain and DNS actions (esServersController).
    /// As with SecurityGroups, each is a
    /// PeerPerm value that no member of the enum holds (stored under its number as Page), so only a role with
    /// every right passes until a role is given that page (fail closed).
    /// </summary>
    public static class SecurityDefinitions
    {
        public const PeerPerm APP_E1_SETTINGS = (PeerPerm)1101;
        public const PeerPerm APP_E2_JOURNALING = (PeerPerm)1102;
        public const PeerPerm APP_E3_RETENTION_POLICIES = (PeerPerm)1103;
        public const PeerPerm INF_DNS_ZONES = (PeerPerm)1104;
        public const PeerPerm INF_LOCATION_IP_ADDRESSES = (PeerPerm)1105;
        public const PeerPerm IT_ADMIN = (PeerPerm)1106;
        public const PeerPerm IT_INFRASTRUCTURE_MANAGED_SERVERS = (PeerPerm)1107;
        public const PeerPerm IT_INFRASTRUCTURE_MS_ORGANIZATIONS = (PeerPerm)1108;
        public const PeerPerm IT_INFRASTRUCTURE_NETWORK = (PeerPerm)1109;
        public const PeerPerm IT_INFRASTRUCTURE_OPERATING_SYSTEM = (PeerPerm)1110;
        public const PeerPerm IT_INFRASTRUCTURE_PHONE_NUMBERS = (PeerPerm)1111;
        public const PeerPerm RESOURCES_DNS_RECORDS = (PeerPerm)1112;
        public const PeerPerm RESOURCES_DNS_RECORDS_L = (PeerPerm)1113;
        public const PeerPerm RESOURCES_DOMAIN_NAMES = (PeerPerm)1114;
        public const PeerPerm RESOURCES_DOMAIN_NAMES_L = (PeerPerm)1115;
        public const PeerPerm RESOURCES_DOMAIN_NAMES_L_PACKAGES_L = (PeerPerm)1116;
        public const PeerPerm RESOURCES_IP_ADDRESSES_L = (PeerPerm)1117;
        public const PeerPerm RESOURCES_PHONE_NUMBERS_L = (PeerPerm)1118;
        public const PeerPerm RESOURCES_PUBLIC_DNS_RECORDS_L = (PeerPerm)1119;
        public const PeerPerm RESOURCES_SERVERS_L = (PeerPerm)1120;
        public const PeerPerm SPACE_DOMAIN_NAMES = (PeerPerm)1121;
        public const PeerPerm SPACE_DOMAIN_NAMES_L = (PeerPerm)1122;
        public const PeerPerm SPACE_DOMAIN_NAMES_PACKAGES = (PeerPerm)1123;
        public const PeerPerm VDC_DOMAIN_NAMES = (PeerPerm)1124;
        public const PeerPerm VDC_DOMAIN_NAMES_PACKAGES_L = (PeerPerm)1125;
        public const PeerPerm VPS_MANAGE_SERVERS = (PeerPerm)1126;
        public const PeerPerm VPS_REBOOT_SYSTEM = (PeerPerm)1127;
    }
}
