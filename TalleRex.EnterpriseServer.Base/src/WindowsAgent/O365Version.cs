/*
 * Office edition: None 0 (the default), ProfessionalPlus 1, Business 2.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum O365Version
    {
        None = 0,
        ProfessionalPlus = 1,
        Business = 2
    }
}
