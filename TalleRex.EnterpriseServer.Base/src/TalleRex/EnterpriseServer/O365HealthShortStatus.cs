/*
 * Short health status with four levels, from Ok at 0 to NoStatus at 3.
 */
namespace TalleRex.EnterpriseServer
{
    public enum O365HealthShortStatus
    {
        Ok = 0,
        Warning = 1,
        Alarm = 2,
        NoStatus = 3
    }
}
