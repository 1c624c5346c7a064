/*
 * Logon choices for an Internet zone, numbered in steps of 10000 starting from 0.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{	

    public enum InternetZoneSettingsLogon
    {
        AutomaticLogonWithCurrentUsernameAndPassword = 0,

        PromtForUserNameAndPassword = 10000,

        AutomaticLogonOnlyInIntranetZone = 20000,

        AnonimousLogon = 30000
    }
}
