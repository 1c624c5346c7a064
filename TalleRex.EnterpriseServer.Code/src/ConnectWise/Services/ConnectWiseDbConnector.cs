/*
 * Loads template tasks by running the GetTemplateTasks stored procedure against the database named
 * in the ConnectWise policy settings, then maps the reader rows into ConnectWiseTemplateTask
 * objects. Each call runs inside a CONNECT_WISE task scope. Any exception goes through the task
 * manager's WriteError, and whatever that returns is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Tasks;

using TalleRex.EnterpriseServer.Base.ConnectWise.Db;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

public class ConnectWiseDbConnector : Interfaces.IConnectWiseDbConnector
{
	/// <summary>
	/// Kept deferred, and Value is read on every call rather than in the constructor.
	/// </summary>
	private readonly TalleRex.Base.Defer.Defer<Interfaces.IConnectWisePolicy> _connectWisePolicy;
	private readonly Tasks.ITaskManager _taskManager;

	public ConnectWiseDbConnector(
			TalleRex.Base.Defer.Defer<Interfaces.IConnectWisePolicy> connectWisePolicy,
			Tasks.ITaskManager taskManager)
	{
		_connectWisePolicy = connectWisePolicy;
		_taskManager = taskManager;
	}

	public List<ConnectWiseTemplateTask> GetTemplateTask()
	{
		using (_taskManager.StartTask("CONNECT_WISE", "DB_CONNECTOR_GET_TEMPLATE_TASKS"))
		{
			try
			{
				var settings = _connectWisePolicy.Value.GetSettings();
				// Null settings, a disabled integration or an empty connection string each fail
				// here, before any database access.
				if (settings == null || !settings.IntegrationEnabled || string.IsNullOrEmpty(settings.DbConnectionString))
				{
					throw new InvalidOperationException("Connect Wise Integration is disabled or Db Connection String is empty in Connect Wise Policy");
				}

				return ObjectUtils.CreateListFromDataReader<ConnectWiseTemplateTask>(
					SqlHelper.ExecuteReader(settings.DbConnectionString, CommandType.StoredProcedure, "GetTemplateTasks"));
			}
			catch (Exception e)
			{
				throw _taskManager.WriteError(e);
			}
		}
	}
}
