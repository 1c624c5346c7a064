/*
 * Request holding only a page size, which reads 0 when unset.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class GetQuarantineMessagesRequest
    {
        public int PageSize { get; set; }
    }
}
