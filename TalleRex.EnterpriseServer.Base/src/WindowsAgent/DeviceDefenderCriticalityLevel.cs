/*
 * Defender criticality levels with implicit values 0 to 6; VeryHigh is 0, the default.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
    {
        public enum DeviceDefenderCriticalityLevel
        {
            VeryHigh,
            Test1,
            Test2,
            Test3,
            Test4,
            Test5,
            Test6
        }
    }
