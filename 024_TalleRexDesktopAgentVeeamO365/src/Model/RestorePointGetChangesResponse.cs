using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IRestorePointApi.RestorePointGetChanges answers with. No line of the code reads or sets its members, so it declares none.
    /// </summary>
    [DataContract]
    public class RestorePointGetChangesResponse
    {
    }
}
