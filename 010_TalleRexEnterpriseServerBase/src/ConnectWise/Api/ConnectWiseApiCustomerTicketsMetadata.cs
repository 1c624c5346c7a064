namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// What the customer ticket pages need besides the tickets (esConnectWise/GetCustomerTicketsMetadata). No line of
    /// the code reads a member of it yet.
    /// </summary>
    public class ConnectWiseApiCustomerTicketsMetadata
    {
    }
}
