using System;
using System.Net.Http;
using System.Threading.Tasks;
using TalleRex.Providers.MicrosoftOnlineServices.Exceptions;
using TalleRex.Providers.o365.Api.Entities.CrestApi;

namespace TalleRex.Providers.o365.Api.Http
{
	public class CrestRequestManager : RestRequestManager
	{
		public CrestRequestManager(Uri baseUrl) : base(baseUrl)
		{
		}

		protected override void HandleErrorResponse(HttpResponseMessage response)
		{
			CrestErrorObject errorResult;

			try
			{
				errorResult = Task.Run(async () => await response.Content.ReadAsAsync<CrestErrorObject>()).Result;
			}
			catch (AggregateException)
			{
				errorResult = new CrestErrorObject
				{
					Message = response.StatusCode + ". " +
							  response.ReasonPhrase
				};
			}

			if (errorResult == null)
			{
				response.EnsureSuccessStatusCode();
			}

			var id = -1;

			if (!int.TryParse(errorResult.Code, out id))
			{
				id = -1;
			}

			throw new CrestApiException(id, errorResult.ErrorCode, errorResult.Message);
		}
	}
}
