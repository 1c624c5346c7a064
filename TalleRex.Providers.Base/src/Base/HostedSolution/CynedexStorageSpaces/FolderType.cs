namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    /// <summary>
    /// The kind of folder a storage space holds for an organization or user (the members that
    /// the enterprise server names).
    /// </summary>
    public enum FolderType
    {
        System,
        HomeFolder,
        Archive,
        Archiving,
        MappedDocument,
        Profile,
        PstLibrary,
        RedirectedFolder,
        // A hosting space's own folder (ItemID is the space's id).
        Package
    }
}
