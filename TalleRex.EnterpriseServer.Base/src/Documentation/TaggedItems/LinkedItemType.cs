namespace TalleRex.EnterpriseServer.Base.Documentation.TaggedItems
{
    /// <summary>
    /// NotSet is 0. Document (3) and Documents (8) are different kinds.
    /// </summary>
    public enum LinkedItemType
    {
        NotSet = 0,
        Note = 1,
        Password = 2,
        Document = 3,
        Gallery = 4,
        Certificate = 5,
        SecretKey = 6,
        Asset = 7,
        Documents = 8,
        GalleryAlbum = 9,
        // SecurityContext: a tenant's knowledge base article is authorized in DocumentAuthorizer as a Customer document.
        Customer = 10,
        KnowledgeBaseArticle = 11,
        // Kinds TalleRex.EnterpriseServer.Code's documentation code names that the list above lacks.
        Runbook = 12,
        WindowsServer = 13,
        // Kinds TalleRex.EnterpriseServer.Code's PeerRolesSecurity checks name: None is NotSet; the asset manager's assets are Asset (AssetManagerAssets).
        None = NotSet,
        AssetManagerAsset = Asset,
        AssetManagerItem = Asset,
        LicensingModuleAsset = 14,
        NetworkDevice = 15,
        NetworkDiagram = 16,
        BackupItem = 17,
        GalleryAlbumCover = 18,
        GalleryImage = 19,
        GalleryAudioOrVideo = 20,
        // The name the portal's notes screens use for Note.
        Notes = Note
    }
}
