/*
 * Office 365 health short states: Ok 0, Warning 1, Alarm 2, NoStatus 3.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum O365HealthShortStatus
    {
        Ok,
        Warning,
        Alarm,
        NoStatus
    }
}
