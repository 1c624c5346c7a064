/*
 * Answers a transport agent's request for SBR addresses by finding the Exchange service whose
 * server URL and SbrApiKey setting both match the caller. The caller's URL comes from the Referer
 * header, or else from the request scheme and host. The key comes from the ApiKey header. Services
 * matching only one of the two are noted in a text log. On any failure, that log and the error are
 * written to a new TRANSPORT_AGENT_API task before the exception is rethrown.
 */
using TalleRex.EnterpriseServer.Code.Tasks;

using System;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using TalleRex.CoreEnterpriseServer;

#nullable enable

namespace TalleRex.EnterpriseServer.Code.TransportAgentApi
{
	public class TransportAgentApiController : ITransportAgentApiController, IController
	{
		private readonly Lazy<IServerController> _serverController;
		private readonly Lazy<IExchangeServerController> _exchangeServerController;
		private readonly Lazy<ITaskManager> _taskManager;

		public TransportAgentApiController(Lazy<IServerController> serverController, Lazy<IExchangeServerController> exchangeServerController, Lazy<ITaskManager> taskManager)
		{
			_taskManager = taskManager;
			_serverController = serverController;
			_exchangeServerController = exchangeServerController;
		}

		public string[] GetSbrAddresses(HttpContext context)
		{
			Uri? myUri;
			try
			{
				// An unparsable URL leaves myUri null, which is reported below as a missing server
				// URL instead of throwing here.
				myUri = new Uri(context.Request.Headers["Referer"].FirstOrDefault() ?? string.Format("{0}://{1}", context.Request.Scheme, context.Request.Host));
			}
			catch (Exception e)
			{
				myUri = null;
			}

			var headerApiKey = context.Request.Headers["ApiKey"];

			StringBuilder bulder = new StringBuilder("Start. ");
			try
			{
				// A missing ApiKey header converts to a null string and is rejected.
				if (string.IsNullOrEmpty(headerApiKey))
					throw new Exception("Api Key is null");

				if (myUri == null)
					throw new Exception("Server Url is null");

				var services = ObjectUtils.CreateListFromDataSet<ServiceInfo>(_serverController.Value.GetRawServicesByGroupName("Exchange"));
				foreach (var service in services)
				{
					var server = _serverController.Value.GetServerById(service.ServerId);
					// A stored server URL that cannot be parsed never matches.
					var coincidenceUrl = IsEqualUrls(server.ServerUrl, myUri);


					var serviceApiKeySetting = _serverController.Value.GetServiceSettings(service.ServiceId)["SbrApiKey"];
					// A match on only one of URL or key just adds a note, and the loop moves on to
					// the next service.
					var coincidenceApiKey = serviceApiKeySetting == headerApiKey;

					if (coincidenceUrl && !coincidenceApiKey)
					{
						bulder.AppendLine("Service with the same Url and other Api Key: " +
							string.Format("ServiceId {0}, ServiceUrl {1}, ServiceKey {2}", service.ServiceId, myUri, Utils.AutoEllipses(serviceApiKeySetting, 5)));
					}
					else if (!coincidenceUrl & coincidenceApiKey)
					{
						bulder.AppendLine("Service with the other Url and same Api Key: " +
							string.Format("ServiceId {0}, ServiceUrl {1}, ServiceKey {2}", service.ServiceId, myUri, Utils.AutoEllipses(serviceApiKeySetting, 5)));
					}
					else if (coincidenceUrl & coincidenceApiKey)
					{
						// The first service matching both returns at once, and later services are
						// not checked.
						return _exchangeServerController.Value.GetSbrAddresses(service.ServiceId);
					}
				}
				// Reached when no service matched both. The key is passed through AutoEllipses
				// with 5 before it is logged.
				throw new Exception(string.Format("There is no service with the specified Url({0}) and Api Key({1}", myUri, Utils.AutoEllipses(headerApiKey.ToString(), 5)));
			}
			catch (Exception e)
			{
				// A task is started only on failure, so successful calls leave no task log. The
				// collected notes are written before the error.
				_taskManager.Value.StartTask("TRANSPORT_AGENT_API", "GetSbrAddresses", myUri);
				_taskManager.Value.Write(bulder.ToString());
				_taskManager.Value.WriteError(e);
				_taskManager.Value.CompleteTask();
				throw;
			}
		}

		private bool IsEqualUrls(string url1, Uri uri2)
		{
			try
			{
				Uri uri1 = new Uri(url1);
				var resCompare = Uri.Compare(
					uri1,
					uri2,
					UriComponents.AbsoluteUri,
					UriFormat.SafeUnescaped,
					StringComparison.OrdinalIgnoreCase);
				return resCompare == 0;
			}
			catch (Exception e)
			{
				return false;
			}
		}
	}
}
