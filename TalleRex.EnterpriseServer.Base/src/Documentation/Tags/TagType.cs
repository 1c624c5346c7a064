namespace TalleRex.EnterpriseServer.Base.Documentation.Tags
{
    /// <summary>
    /// NotSet is -1 so that 0 can be a real tag type, Default.
    /// </summary>
    public enum TagType
    {
        NotSet = -1,
        Default = 0,
        Location = 1,
        Device = 2,
        User = 3,
        PeerAccess = 4,
        PeerAccessGroups = 5,
        Note = 6,
        Password = 7,
        Assets = 8,
        Documents = 9,
        // Kinds TalleRex.EnterpriseServer.Code's documentation code names that the list above lacks.
        Account = 10,
        Business = 11,
        Client = 12,
        Generic = 13,
        Machine = 14,
        NotesPassword = 15,
        OperatingSystem = 16,
        OrgUser = 17,
        Software = 18,
        TagsPassword = 19,
        Web = 20,
        // The organization's own documentation (ScreenConnectHelperController's password access check).
        Company = 21,
        // Kinds the portal's documentation screens name (TalleRex.Portal.Modules): All and Unknown as filters, the tagged Exchange users and
        // peers; its Organization is the organization's own documentation (Company) and its OrganizationUser the tagged
        // organization user (OrgUser).
        All = 22,
        Unknown = 23,
        ExchangeUser = 24,
        Peer = 25,
        Organization = Company,
        OrganizationUser = OrgUser,
        // Kinds TalleRex.EnterpriseServer.Code's DocumentationAccessHelper names: None is NotSet; Asset and Document the Assets and Documents tags;
        // HardwareInformation a device (looked up in the Device table).
        None = NotSet,
        Asset = Assets,
        Document = Documents,
        HardwareInformation = Device,
        PurchasedServices = 26,
        AccountingRate = 27,
        Task = 28,
        // The peers list of the portal's TagSelector.
        Peers = Peer,
        // The tagged mailboxes (Exchange accounts) of the organization user screens.
        Mailboxes = ExchangeUser
    }
}
