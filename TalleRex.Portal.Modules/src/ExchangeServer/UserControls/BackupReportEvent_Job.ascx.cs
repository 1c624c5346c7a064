/*
 * Shows one backup job session's details in a portal user control and feeds its restore points to
 * a data table. Bind fills the text boxes from a RequestData built from the current request, whose
 * "Id" parameter holds a device id and a session Guid separated by '|'. The restore points table
 * loads its rows separately through a handler URL that carries the same Id, and
 * GetRestorePointsDataSource builds its own RequestData from that handler request. The download
 * link sends the session's XML log as an attachment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class BackupReportEvent_Job : TalleRexModuleBase
	{
		#region Run

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Job is read first but depends on BackupSession, because it is fetched by the session's
		/// JobId. RequestData caches each non-null result, so later reads reuse it.
		/// </summary>
		public void Bind()
		{
			txtJobName.Text = Data.Job?.Name;
			txtCreationTime.Text = Data.BackupSession.CreationTime.ToString();
			txtEndTime.Text = Data.BackupSession.EndTime.ToString();
			txtProgress.Text = Data.BackupSession.Progress.ToString();
			txtReason.Text = Data.BackupSession.Reason;
			// The resource key is "Result." followed by the session's Result value.
			txtResult.Text = GetLocalizedString($"Result.{Data.BackupSession.Result}");
			txtFilePath.Text = Path.GetFileName(Data.BackupStorage?.FilePath);
			txtDataSize.Text = FormatFileSize(Data.BackupStorage?.DataSize);
			txtBackupSize.Text = FormatFileSize(Data.BackupStorage?.BackupSize);
			txtDedupRatio.Text = FormatRatio(Data.BackupStorage?.DedupRatio);
			txtCompressRatio.Text = FormatRatio(Data.BackupStorage?.CompressRatio);
			txtBackupCreationTime.Text = Data.BackupStorage?.CreationTime.ToString();

			tableRestorePoints.DataBind();
		}

		/// <summary>
		/// The value is divided by 1024 until it drops below 1024 or reaches TB. For example, 1536
		/// divides once to 1.5 and prints "1.5 KB". Null returns null, which leaves the box empty.
		/// </summary>
		private string FormatFileSize(long? size)
		{
			if (size == null) return null;
			string[] sizes = { "B", "KB", "MB", "GB", "TB" };
			double len = size.Value;
			int order = 0;
			while (len >= 1024 && order < sizes.Length - 1)
			{
				order++;
				len = len / 1024;
			}

			return String.Format("{0:0.##} {1}", len, sizes[order]);
		}

		/// <summary>
		/// A ratio of 42 gives "42 %".
		/// </summary>
		private string FormatRatio(int? ratio)
		{
			if (ratio == null) return null;
			return ratio + " %";
		}

		#endregion

		#region Properties

		/// <summary>
		/// The first read creates the RequestData, and later reads in the same control instance
		/// reuse it.
		/// </summary>
		private RequestData Data => _data ?? (_data = new RequestData(Request));

		private RequestData _data;

		#endregion

		protected void lnkDownloadLog_OnClick(object sender, EventArgs e)
		{
			Response.Clear();
			Response.AddHeader("Content-Disposition", "attachment; filename=log.xml");
			// The length is the log's byte count in the response encoding. It is 0 when LogXml is
			// null, so an empty attachment is still sent.
			Response.AddHeader("Content-Length", Response.ContentEncoding.GetByteCount(Data.BackupSession.LogXml ?? string.Empty).ToString());
			Response.ContentType = "application/xml";

			if (Data.BackupSession.LogXml != null)
				Response.Write(Data.BackupSession.LogXml);

			// End stops page processing so that no page markup follows the log.
			Response.End();
			Response.Close();
		}

		public string RestorePointsDataSourceUrl
		{
			// The raw Id is passed on unchanged so the handler can parse the same device id and
			// Guid.
			get { return @"DataTableHandler.ashx?callMethod=BackupReport.Events.Job.GetRestorePointsDataSource&Id=" + Request["Id"]; }
		}

		public static PageDataTableModel GetRestorePointsDataSource(HttpContext arg)
		{
			var filter = PageDataTableFilter.Bind<SortedPageDataTableFilter>(arg).RestorePageSize();
			var data = new RequestData(arg.Request);

			var points = data.RestorePoints;
			// RestorePoints is null when the session has no storage, and then no model is
			// returned.
			if (points == null) return null;

			// The rows are projected first so the filter can match on ObjectName. The last lambda
			// keeps rows whose name contains the query, ignoring case, and an empty query keeps
			// every row.
			return points
				.Select(
					o => new
					{
						o.Id,
						ObjectName = o.Object.ToString(),
						Date = o.CreationTime,
						Type = PortalUtils.GetSharedLocalizedString("TalleRex", $"BackupReport.RestorePointType.{o.Type}"),
						Status = PortalUtils.GetSharedLocalizedString("TalleRex", $"BackupReport.RestorePointStatus.{o.IsCorrupted}"),
					})
				.Apply(
					filter,
					o => new PageDataTableRowModel
					{
						Cells = new List<PageDataTableCellModel>
						{
							new DataTableHelper()
								.AddText(o.ObjectName)
								.Build(),
							new DataTableHelper()
								.AddText(o.Date.ToString())
								.Build(),
							new DataTableHelper()
								.AddText(o.Type)
								.Build(),
							new DataTableHelper()
								.AddText(o.Status)
								.Build()
						}
					},
					o => string.IsNullOrEmpty(filter.Query) || (o.ObjectName.IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0));
		}

		public class RequestData
		{
			public RequestData(HttpRequest request)
			{
				_request = request;
			}

			/// <summary>
			/// An Id of "5|&lt;guid&gt;" gives DeviceId 5. A missing '|' or an unparsable part
			/// throws when the property is read.
			/// </summary>
			public int DeviceId => int.Parse(_request["Id"].Split('|')[0]);
			public Guid Id => Guid.Parse(_request["Id"].Split('|')[1]);


			public BackupJobSession BackupSession => _backupSession ?? (_backupSession = ES.Services.WindowsAgent.GetBackupJobSession(DeviceId, Id));

			/// <summary>
			/// Restore points are requested only when storage exists, using the storage Id and the
			/// session's EndTime.
			/// </summary>
			public BackupRestorePointWithObject[] RestorePoints => _restorePoints ?? (_restorePoints = BackupStorage == null
				? null
				: ES.Services.WindowsAgent.GetBackupRestorePoints(DeviceId, BackupStorage.Id, BackupSession.EndTime));

			public BackupStorage BackupStorage => _backupStorage ?? (_backupStorage = ES.Services.WindowsAgent.GetBackupStorage(DeviceId, Id));
			public BackupJob Job => _job ?? (_job = ES.Services.WindowsAgent.GetBackupJob(DeviceId, BackupSession.JobId));

			#region Fields

			private readonly HttpRequest _request;
			private BackupJobSession _backupSession;
			private BackupRestorePointWithObject[] _restorePoints;
			private BackupStorage _backupStorage;
			private BackupJob _job;

			#endregion
		}
	}
}
