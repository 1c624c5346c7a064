using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRestorePointApi.RestorePointGetChanges answers with.
    /// </summary>
    [DataContract]
    public class RestorePointGetChangesResponse
    {
    }
}
