namespace TalleRex.Providers.Base.Intune.Configs.Microsoft365
{
    public enum InstallProgressDisplayLevel
    {
    }

    public enum OfficePlatformArchitecture
    {
        X64
    }

    public enum OfficeSuiteDefaultFileFormat
    {
        OfficeOpenXMLFormat
    }

    public enum OfficeSuiteUpdateChannel
    {
        Current
    }
}
