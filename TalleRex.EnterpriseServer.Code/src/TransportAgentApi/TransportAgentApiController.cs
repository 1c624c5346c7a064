using System;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.TransportAgentApi;

/// <summary>
/// The Exchange transport agent asks for the SBR addresses of its Exchange service: the caller's URL (Referer, else
/// scheme and host) and its "ApiKey" header must both match an Exchange service's server URL and "SbrApiKey" setting.
/// </summary>
public class TransportAgentApiController : ITransportAgentApiController
{
	private readonly Defer<IServerController> _serverController;
	private readonly Defer<IExchangeServerController> _exchangeServerController;
	private readonly ITaskManager _taskManager;

	public TransportAgentApiController(Defer<IServerController> serverController, Defer<IExchangeServerController> exchangeServerController, ITaskManager taskManager)
	{
		_serverController = serverController;
		_exchangeServerController = exchangeServerController;
		_taskManager = taskManager;
	}

	public string[] GetSbrAddresses(HttpContext context)
	{
		Uri myUri;
		try
		{
			myUri = new Uri(context.Request.Headers["Referer"].FirstOrDefault() ?? string.Format("{0}://{1}", context.Request.Scheme, context.Request.Host));
		}
		catch (Exception)
		{
			myUri = null;
		}

		string headerApiKey = context.Request.Headers["ApiKey"];

		StringBuilder builder = new StringBuilder("Start. ");
		try
		{
			if (string.IsNullOrEmpty(headerApiKey))
				throw new Exception("Api Key is null");
			if (myUri == null)
				throw new Exception("Server Url is null");

			var services = ObjectUtils.CreateListFromDataSet<ServiceInfo>(_serverController.Value.GetRawServicesByGroupName("Exchange"));
			foreach (var service in services)
			{
				var server = _serverController.Value.GetServerById(service.ServerId);
				var coincidenceUrl = IsEqualUrls(server.ServerUrl, myUri);

				var serviceApiKeySetting = _serverController.Value.GetServiceSettings(service.ServiceId)["SbrApiKey"];
				var coincidenceApiKey = serviceApiKeySetting == headerApiKey;

				if (coincidenceUrl && !coincidenceApiKey)
				{
					builder.AppendLine("Service with the same Url and other Api Key: " +
						string.Format("ServiceId {0}, ServiceUrl {1}, ServiceKey {2}", service.ServiceId, myUri, serviceApiKeySetting.AutoEllipses(5)));
				}
				else if (!coincidenceUrl && coincidenceApiKey)
				{
					builder.AppendLine("Service with the other Url and same Api Key: " +
						string.Format("ServiceId {0}, ServiceUrl {1}, ServiceKey {2}", service.ServiceId, myUri, serviceApiKeySetting.AutoEllipses(5)));
				}
				else if (coincidenceUrl && coincidenceApiKey)
				{
					return _exchangeServerController.Value.GetSbrAddresses(service.ServiceId);
				}
			}
			throw new Exception(string.Format("There is no service with the specified Url({0}) and Api Key({1}", myUri, headerApiKey.AutoEllipses(5)));
		}
		catch (Exception e)
		{
			using (_taskManager.StartTask("TRANSPORT_AGENT_API", "GetSbrAddresses", myUri))
			{
				_taskManager.Write(builder.ToString());
				_taskManager.WriteError(e);
			}
			throw;
		}
	}

	/// <summary>
	/// A URL that cannot be parsed counts as unequal rather than failing the whole lookup.
	/// </summary>
	private static bool IsEqualUrls(string url1, Uri uri2)
	{
		try
		{
			return Uri.Compare(new Uri(url1), uri2, UriComponents.AbsoluteUri, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
