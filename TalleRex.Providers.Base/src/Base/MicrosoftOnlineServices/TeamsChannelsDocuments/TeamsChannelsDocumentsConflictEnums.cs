namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public enum DriveItemConflictBehavior
    {
        Rename
    }
}
