// The values of the RDS collection settings.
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
