// Enums that no folder declares; their members are the ones their callers name.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public enum DriveItemConflictBehavior
    {
        Rename
    }
}
