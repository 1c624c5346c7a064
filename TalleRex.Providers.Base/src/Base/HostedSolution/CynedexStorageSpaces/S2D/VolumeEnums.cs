namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public enum VolumeFileSystem
    {
        Unknown = 0,
        Threshold = 2,
        UFS,
        HFS,
        FAT,
        FAT16,
        FAT32,
        NTFS4,
        NTFS5,
        XFS,
        AFS,
        EXT2,
        EXT3,
        ReiserFS,
        NTFS,
        ReFS,
        CSVFS_NTFS = 0x8000,
        CSVFS_ReFS
    }
}
