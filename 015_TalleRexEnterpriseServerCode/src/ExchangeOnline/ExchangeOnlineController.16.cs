namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
}
