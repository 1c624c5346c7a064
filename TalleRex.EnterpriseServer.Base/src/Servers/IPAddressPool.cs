namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// Each pool has an explicit number from 0 to 6, with None = 0 as the default, so these numbers
    /// stay fixed even if members are reordered. LocationIPAddresses holds per-location addresses,
    /// unlike the general and VPS network pools.
    /// </summary>
    public enum IPAddressPool
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// General
        /// </summary>
        General = 1,

        /// <summary>
        /// Web Sites
        /// </summary>
        WebSites = 2,

        /// <summary>
        /// VPS External Network
        /// </summary>
        VpsExternalNetwork = 3,

        /// <summary>
        /// VPS Management Network
        /// </summary>
        VpsManagementNetwork = 4,

        /// <summary>
        /// Phone Numbers
        /// </summary>
        PhoneNumbers = 5,

        /// <summary>
        /// Location specific IPAddresses (e.g. Cloud PBX)
        /// </summary>
        LocationIPAddresses = 6,
        // Pools the TalleRex.Portal.Modules location IP-address screens name.
        CustomerHosting = 7,
        IIS = 8,
        // Global dedicated pools TalleRex.Portal.Modules PackageIPAddressesDataTable names.
        GlobalDedicatedVPS2012 = 9,
        GlobalDedicateVirtualMachines = 10,
        // The SSL-certificate pool whose columns TalleRex.WebPortal IPAddressesController hides.
        SslCertificates = 11,
        // The all-locations pool and second VPS external pool TalleRex.Portal.Modules IPAddressesHelper names, and the organization pool of TalleRex.Portal.Modules IPAddressesDataTable.
        GlobalIPAddresses = 12,
        VpsExternalNetwork1 = 13,
        OrganizationIP = 14,
        // The pool TalleRex.Portal.Modules LocationEditIPAddress saves an edited location address under.
        Vpsexternal = 15,
        // The pool TalleRex.Portal.Modules AllLocationsIPAddressesAddNew adds and allocates location addresses in: the location pool, whose
        // grid (LocationIPAddressesHelper) lists what that screen adds.
        ExchangeExternal = LocationIPAddresses
    }
}
