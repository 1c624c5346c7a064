/*
 * Declares a try-pattern that converts an exception into a BusinessErrorException through an out
 * parameter.
 */
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.ErrorHandling
{
	public interface IExchangeOnlineErrorTranslator
	{
		bool TryTranslate(Exception exception, out BusinessErrorException translated);
	}
}
