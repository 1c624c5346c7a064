using System.Runtime.Serialization;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// What IOneDriveApi.OneDriveSearchOneDriveByOptions sends.
    /// </summary>
    [DataContract]
    public class RESTVESPSearchOptions
    {
    }
}
