using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveApi.OneDriveRestoreOneDrivesAction answers with.
    /// </summary>
    [DataContract]
    public class RESTSharePointBulkRestoreStatistics
    {
    }
}
