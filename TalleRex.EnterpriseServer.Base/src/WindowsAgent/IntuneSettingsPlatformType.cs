/*
 * Settings platform: Windows 0 (the default), Mac 1, iOS 2, Android 3, with no All member.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum IntuneSettingsPlatformType
    {
        Windows = 0,
        Mac = 1,
        iOS = 2,
        Android = 3
    }
}
