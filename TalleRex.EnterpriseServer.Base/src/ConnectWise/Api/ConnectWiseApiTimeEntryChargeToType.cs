/*
 * What a ConnectWise time entry is charged to, with explicit values 0 to 4.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public enum ConnectWiseApiTimeEntryChargeToType
    {
        Company = 0,
        ServiceTicket = 1,
        ProjectTicket = 2,
        ChargeCode = 3,
        Activity = 4,
    }
}
