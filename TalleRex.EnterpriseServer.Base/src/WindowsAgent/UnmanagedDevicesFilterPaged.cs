using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// The filter, sort ("Column [asc|desc]") and page of the unmanaged devices list of an organization, as
    /// TalleRex.EnterpriseServer.Code's GetUnmanagedDevices reads it (WindowsAgentController.UnmanagedDevices.cs).
    /// </summary>
    [Serializable]
    public class UnmanagedDevicesFilterPaged
    {
        public int? OrgItemId { get; set; }
        public bool Deleted { get; set; }
        public string FilterColumn { get; set; }
        public string FilterValue { get; set; }
        public string OrderBy { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public UnmanagedDevicesFilter Status { get; set; }
        public bool ShowMdm { get; set; }
        public bool ShowMobile { get; set; }
    }

    /// <summary>One page of the Intune-managed devices that no agent reports, with the count before paging.</summary>
    [Serializable]
    public class UnmanagedDevicesPaged
    {
        public int Count { get; set; }
        public ManagedDeviceInfo[] Items { get; set; }
    }
}
