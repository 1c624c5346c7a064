/*
 * Fetches one risk detection by id for an organization's tenant, inside a tracked task. It
 * resolves the proxy and settings from the item id, calls the proxy, and puts the detection on the
 * result, logging it as JSON.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
	public partial class MicrosoftOnlineServicesController
	{
		public async Task<ResultObject> GetRiskyDetection(int itemId, string id)
		{
			var result = new ResultObject();

			await _taskManager.StartTask(TaskTags.SYNC_MICROSOFT_ONLINE_SERVICES, "GET_RISKY_DETECTION", itemId);

			try
			{
				_taskManager.Write($"Get Risky Detection {id} for Org {itemId}");

				var mosProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, itemId);
				// A missing proxy or tenant returns a result with no error and no Result set; the
				// finally block still stops the task.
				if (mosProxy == null || settings?.TenantId.HasValue != true)
				{
					_taskManager.WriteWarning($"Can't find Tenant for itemId {itemId}");
					return result;
				}
				// The "D" format gives 32 hex digits with hyphens and no braces.
				var tenantId = settings.TenantId.Value.ToString("D");
				_taskManager.Write("Tenant " + tenantId);

				((TalleRex.Base.BaseProxy.Base.ServiceProxy)mosProxy).Timeout = TimeSpan.FromMinutes(30);

				var riskDetection = await mosProxy.GetRiskyDetectionAsync(id, tenantId);

				result.Result = riskDetection;

				_taskManager.Write("Risky Detection: " + JsonSerializer.Serialize(riskDetection));
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				result.AddError(ex.Message, ex);
			}
			finally
			{
				await _taskManager.StopTask();
			}

			return result;
		}
	}
}
