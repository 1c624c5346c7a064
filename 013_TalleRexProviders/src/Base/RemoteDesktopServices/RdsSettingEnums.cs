// The values of the RDS collection settings, copied from 026 (026_TalleRexCoreCommonProvidersBase/src/ExchangeOnlineServices/
// ExchangeOnlineService.cs, namespace TalleRex.Core.Common.Providers.Base.RemoteDesktopServices.Enums), the older copy of these
// contracts, into the namespace 015's RemoteDesktopServicesHelpers imports.
namespace TalleRex.Providers.Base.RemoteDesktopServices
{
    public enum BrokenConnectionActionValues
    {
        Disconnect, LogOff
    }

    public enum ClientDeviceRedirectionOptionValues
    {
        AudioVideoPlayBack, AudioRecording, SmartCard, PlugAndPlayDevice, Drive, Clipboard
    }

    public enum CommandLineSettings
    {
        Allow, DoNotAllow, Require
    }

    public enum EncryptionLevel
    {
        Low, ClientCompatible, High, FipsCompliant
    }

    public enum SecurityLayerValues
    {
        RDP, Negotiate, SSL
    }
}
