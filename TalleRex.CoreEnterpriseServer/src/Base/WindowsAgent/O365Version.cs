/*
 * Office 365 editions: None is 0, ProfessionalPlus 1 and Business 2.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum O365Version
    {
        None = 0,
        ProfessionalPlus = 1,
        Business = 2
    }
}
