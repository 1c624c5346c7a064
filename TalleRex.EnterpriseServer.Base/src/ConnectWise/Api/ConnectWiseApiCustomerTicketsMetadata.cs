namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// What the customer ticket pages need besides the tickets (esConnectWise/GetCustomerTicketsMetadata).
    /// </summary>
    public class ConnectWiseApiCustomerTicketsMetadata
    {
    }
}
