using System.ComponentModel;

// The Microsoft Graph values an Intune Windows Autopilot deployment profile's string fields take
// (IntuneWindowsAutopilotProfile.DeviceType, its OutOfBoxExperienceSetting's UserType/DeviceUsageType,
// an assignment target's Type): each member's [Description] is the value sent. Only the members
// MicrosoftOnlineServicesController.WindowsAutopilot names.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public enum IntuneWindowsAutopilotProfileUserType
    {
        [Description("administrator")]
        Administrator,
        [Description("standard")]
        Standard
    }

    public enum IntuneWindowsAutopilotProfileDeviceUsageType
    {
        [Description("singleUser")]
        SingleUser,
        [Description("shared")]
        Shared
    }

    public enum IntuneWindowsAutopilotProfileDeviceType
    {
        [Description("windowsPc")]
        WindowsPC
    }

    public enum IntuneWindowsAutopilotProfileAssignmentTargetType
    {
        // The target type MicrosoftOnlineServicesController.EspProfileSetup/.MailboxExport write for a group.
        [Description("#microsoft.graph.groupAssignmentTarget")]
        AadGroupAssignment
    }
}
