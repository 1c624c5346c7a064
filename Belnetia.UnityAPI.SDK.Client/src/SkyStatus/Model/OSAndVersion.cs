/*
 * Flat record of a machine's operating system, network identity, user, browser and
 * security-software details, made only of strings, ints and bools.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class OSAndVersion
    {
        /// <summary>
        /// OSBuild, OSPlatform and OSLanguage are bare ints; this type gives no mapping from them
        /// to names.
        /// </summary>
        public int OSBuild { get; set; }

        public int OSPlatform { get; set; }

        public int OSLanguage { get; set; }

        public string CurrentUser { get; set; }

        public int NumUsers { get; set; }

        public int MaxUsers { get; set; }

        /// <summary>
        /// Unlike IPV4 and IPV6 below, internalIP starts with a lowercase letter, so take care when
        /// renaming it if names are matched during serialization.
        /// </summary>
        public string internalIP { get; set; }

        public string MACAddress { get; set; }

        public string ADSTRING { get; set; }

        public string Workgroup { get; set; }

        public string DNSServer { get; set; }

        public string BinType { get; set; }

        public string Email { get; set; }

        public string OtherAVProduct { get; set; }

        public string OtherAVProductVersion { get; set; }

        /// <summary>
        /// These bools default to false, so a value that was never set reads the same as an
        /// explicit false.
        /// </summary>
        public bool IsOtherAVEnabled { get; set; }

        public bool IsOtherAVUpdated { get; set; }

        public string PrimaryBrowser { get; set; }

        public string PrimaryBrowserVersion { get; set; }

        public bool IsFirewallEnabled { get; set; }

        public bool IsVirtualMachine { get; set; }

        public string IPV4 { get; set; }

        public string IPV6 { get; set; }

        public string FQDN { get; set; }

        public string NTDOMAIN { get; set; }

        public string LDAPOID { get; set; }

        public string LDAPDN { get; set; }
    }
}
