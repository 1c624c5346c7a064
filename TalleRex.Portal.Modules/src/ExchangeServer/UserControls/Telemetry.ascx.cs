/*
 * Renders a device's telemetry as charts inside a user control. FillData is the entry point: it
 * checks the organisation's agent settings, loads samples for the period picked in the dropdown,
 * and removes duplicate timestamps. It then builds one date-keyed dictionary per metric, and each
 * Fill method turns its dictionary into charts. GetTelemetry stores each device's samples through
 * CacheHelper along with the period they were fetched for, so a shorter period can be served from
 * a longer cached one. The device id and guid are kept in ViewState so that changing the period
 * can rerun the whole fill on postback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal.Code;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class Telemetry : TalleRexModuleBase
	{
		/// <summary>
		/// Registers the chart script include on every load, so charts added later by the Fill
		/// methods have their client script on the page.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			FlotChart.RegisterClientScriptInclude(Page);
		}

		/// <summary>
		/// Each Show flag lives in ViewState so it survives postbacks; an unset flag reads as
		/// false, so a section stays hidden unless the host sets its flag.
		/// </summary>
		public bool ShowCpu
		{
			get { return (bool)(ViewState["ShowCpu"] ?? false); }
			set { ViewState["ShowCpu"] = value; }
		}

		public bool ShowMemory
		{
			get { return (bool)(ViewState["ShowMemory"] ?? false); }
			set { ViewState["ShowMemory"] = value; }
		}

		public bool ShowPagingFile
		{
			get { return (bool)(ViewState["ShowPagingFile"] ?? false); }
			set { ViewState["ShowPagingFile"] = value; }
		}

		public bool ShowDrives
		{
			get { return (bool)(ViewState["ShowDrives"] ?? false); }
			set { ViewState["ShowDrives"] = value; }
		}

		public bool ShowNetwork
		{
			get { return (bool)(ViewState["ShowNetwork"] ?? false); }
			set { ViewState["ShowNetwork"] = value; }
		}

		public bool ShowLocation
		{
			get { return (bool)(ViewState["ShowLocation"] ?? false); }
			set { ViewState["ShowLocation"] = value; }
		}

		/// <summary>
		/// Stores the ids before any other work so the period handler can replay this call; any
		/// failure, including an unknown period, is reported through messageBox instead of
		/// propagating.
		/// </summary>
		public void FillData(int deviceId, Guid guid)
		{
			try
			{
				ViewState["deviceId"] = deviceId;
				ViewState["guid"] = guid;

				var orgSettings = ES.Services.WindowsAgent.GetWinAgentSettingsByDeviceGuid(guid);
				// A missing TelemetryEnabled value counts as disabled, and then the whole control
				// is hidden without fetching anything.
				if (!orgSettings[WinAgentSettingsKey.TelemetryEnabled].BoolValue.GetValueOrDefault())
				{
					Visible = false;
					return;
				}

				// Keeps only the first sample for each timestamp, because the ToDictionary calls
				// below would throw on a duplicate date; e.g. two samples at 10:00 become one.
				// Sorting sets the order the dictionaries are filled in.
				var snapshot = GetTelemetry(deviceId)
					.GroupBy(o => o.Date)
					.Select(o => o.First())
					.OrderBy(o => o.Date)
					.ToList();

				FillCpu(snapshot?.ToDictionary(o => o.Date, o => o.Cpu));
				FillMemory(snapshot?.ToDictionary(o => o.Date, o => o.Memory));
				// The paging file value is cast to MemoryInfo so it can be charted with the same
				// shape as memory.
				FillPagingFile(snapshot?.ToDictionary(o => o.Date, o => (TelemetryInfo.MemoryInfo)o.PagingFile));
				FillDrives(snapshot?.ToDictionary(o => o.Date, o => o.Drive));
				FillNetwork(snapshot?.ToDictionary(o => o.Date, o => o.Network));
				FillLocation(orgSettings, snapshot?.ToDictionary(o => o.Date, o => o.Location));

				// The empty label appears only when every section is hidden, whether because its
				// flag is off or because it has no data.
				lblEmpty.Visible = !divCpu.Visible && !divMemory.Visible && !divPagingFile.Visible && !divDrives.Visible && !divNetwork.Visible && !divLocation.Visible;
			}
			catch (Exception ex)
			{
				messageBox.ShowErrorMessage("REQUEST_COMPLETE", ex);
			}
		}

		/// <summary>
		/// Reuses cached samples in three ways. The same period is returned as is. A cached period
		/// shorter than the request cannot cover it, so the entry is reset and refetched; e.g.
		/// cached 6h with 1w requested triggers a new fetch.
		/// </summary>
		private IEnumerable<TelemetryInfo> GetTelemetry(int deviceId)
		{
			var period = GetPeriod();
			// The key carries the device id so each device has its own entry, and the reset below
			// uses the same key.
			var deviceKey = $"TelemetryCahce_{deviceId}";
			var deviceResult = GetTelemtryFromCache(deviceKey, deviceId, period);
			if (deviceResult.Item1 == period)
				return deviceResult.Item2;

			if (deviceResult.Item1 < period)
			{
				CacheHelper.ResetContextCache(deviceKey);
				return GetTelemtryFromCache(deviceKey, deviceId, period).Item2;
			}

			// A cached wider period already holds every needed sample, so it is only filtered;
			// e.g. cached 1w, requested 6h keeps the last 6 hours. The filter and the fetch
			// both use UTC.
			return deviceResult.Item2.Where(o => o.Date > DateTime.UtcNow - period);
		}

		/// <summary>
		/// The factory runs only when the key holds nothing. The tuple records the requested period
		/// so GetTelemetry can compare it, and the fetch window ends at the current UTC time.
		/// </summary>
		private static Tuple<TimeSpan, TelemetryInfo[]> GetTelemtryFromCache(string key, int deviceId, TimeSpan period)
		{
			return CacheHelper.GetFromHttpContextCache(
				key,
				TimeSpan.FromMinutes(5),
				() => new Tuple<TimeSpan, TelemetryInfo[]>(
					period,
					ES.Services.WindowsAgent.GetTelemetry(deviceId, DateTime.UtcNow - period, DateTime.UtcNow)));
		}

		/// <summary>
		/// The map shows only when its flag is on, at least one sample has a location, geolocation
		/// is enabled and an API key is set.
		/// </summary>
		private void FillLocation(TalleRex.EnterpriseServer.Base.WindowsAgent.WinAgentSettings orgSettings, Dictionary<DateTime, string> data)
		{
			divLocation.Visible = ShowLocation && data != null && data.Any(o => !string.IsNullOrEmpty(o.Value))
				&& orgSettings[WinAgentSettingsKey.GeolocationEnabled].BoolValue.GetValueOrDefault()
				&& !string.IsNullOrEmpty(orgSettings[WinAgentSettingsKey.GeolocationApiKey].Value);
			if (!divLocation.Visible)
				return;

			location.ApiKey = orgSettings[WinAgentSettingsKey.GeolocationApiKey].Value;

			// Only changes of location are added, each with its HH:mm time; e.g. A, A, B, A adds
			// A, B, A. Leading null values are skipped because they equal the initial null.
			string prevLocation = null;
			foreach (var kvp in data)
			{
				if (kvp.Value != prevLocation)
				{
					prevLocation = kvp.Value;
					location.Add(kvp.Value, kvp.Key.ToString("HH:mm"));
				}
			}
		}

		/// <summary>
		/// Adapters come from the first sample, so an adapter that appears only in later samples
		/// gets no chart; adapters with zero bandwidth are skipped. The charts are collected as
		/// FlotChartInfo objects and rendered by a single tab control.
		/// </summary>
		private void FillNetwork(Dictionary<DateTime, TelemetryInfo.NetworkInfo[]> data)
		{
			divNetwork.Visible = ShowNetwork && data?.Count > 0;
			if (!divNetwork.Visible)
				return;

			var dataSource = new List<FlotChartInfo>();
			var networks = data.First().Value;
			for (int i = 0; i < networks.Length; i++)
			{
				TelemetryInfo.NetworkInfo network = networks[i];
				if (network.Bandwidth == 0)
					continue;

				var chart = new FlotChartInfo
				{
					Width = Unit.Pixel(400),
					Height = Unit.Pixel(300),
				};

				dataSource.Add(chart);

				var area = new ChartArea(network.Name);
				chart.ChartAreas.Add(area);
				chart.Titles.Add(new Title
				{
					Name = network.Name,
					Text = network.Name,
					DockedToChartArea = area.Name
				});

				area.AxisX.IntervalType = DateTimeIntervalType.Hours;
				area.AxisX.LabelStyle.Format = "HH:mm";
				area.AxisY.Minimum = 0;
				// The scale top is the larger of sent or received traffic divided by 1024 across
				// all samples for this adapter, matched by name; a sample without the adapter
				// counts as 0.
				area.AxisY.Maximum = data.Max(o =>
				{
					var sentBytesPerSec = (double)((o.Value.FirstOrDefault(o1 => o1.Name == network.Name)?.SentBytesPerSec / 1024) ?? 0);
					var recievedBytesPerSec = (double)((o.Value.FirstOrDefault(o1 => o1.Name == network.Name)?.ReceivedBytesPerSec / 1024) ?? 0);
					return Math.Max(sentBytesPerSec, recievedBytesPerSec);
				});

				var recievedSeries = new Series("Recieved, Kbps", data.Count)
				{
					ChartArea = area.Name,
					Color = Color.Red,
					ChartType = SeriesChartType.Area
				};

				var sentSeries = new Series("Sent, Kbps", data.Count)
				{
					ChartArea = area.Name,
					Color = Color.Blue,
					ChartType = SeriesChartType.Line
				};

				chart.Legends.Add(new Legend("legend"));
				chart.Series.Add(recievedSeries);
				chart.Series.Add(sentSeries);

				// A sample missing this adapter binds a null value for its timestamp.
				recievedSeries.Points.DataBind(
					data.Select(o => new { o.Key, Value = o.Value.FirstOrDefault(o1 => o1.Name == network.Name) })
					.Select(o => new { o.Key, ReceivedBytesPerSec = o.Value?.ReceivedBytesPerSec })
					.Select(o => new { o.Key, Value = o.ReceivedBytesPerSec / 1024 })
					.ToArray(),
					"Key", "Value", string.Empty);

				sentSeries.Points.DataBind(
					data.Select(o => new { o.Key, Value = o.Value.FirstOrDefault(o1 => o1.Name == network.Name) })
					.Select(o => new { o.Key, SentBytesPerSec = o.Value?.SentBytesPerSec })
					.Select(o => new { o.Key, Value = o.SentBytesPerSec / 1024 })
					.ToArray(),
					"Key", "Value", string.Empty);
			}

			// The tab is created only after every adapter chart is built, then bound to the whole
			// list.
			var tab = (FlotChartTab)LoadControl("../../../UserControls/FlotChartTab.ascx");
			tab.DataSource = dataSource;
			divNetwork.Controls.Add(tab);
			tab.DataBind();
		}

		/// <summary>
		/// Creates one chart control per drive listed in the first sample and adds each one
		/// straight into divDrives.
		/// </summary>
		private void FillDrives(Dictionary<DateTime, TelemetryInfo.DriveInfo[]> data)
		{
			divDrives.Visible = ShowDrives && data?.Count > 0;
			if (!divDrives.Visible)
				return;

			var drives = data.First().Value;
			for (int i = 0; i < drives.Length; i++)
			{
				TelemetryInfo.DriveInfo info = drives[i];
				var chart = (FlotChart)LoadControl("../../../UserControls/FlotChart.ascx");
				chart.Width = Unit.Pixel(400);
				chart.Height = Unit.Pixel(300);
				divDrives.Controls.Add(chart);

				var name = info.Name;

				var area = new ChartArea(name);
				chart.ChartAreas.Add(area);
				chart.Titles.Add(new Title
				{
					Name = name,
					Text = name,
					DockedToChartArea = area.Name
				});

				area.AxisX.IntervalType = DateTimeIntervalType.Hours;
				area.AxisX.LabelStyle.Format = "HH:mm";
				area.AxisY.Minimum = 0;
				// Max skips samples that lack the drive, and the drive is present in the first
				// sample, so a value exists when Value is read.
				area.AxisY.Maximum = (double)data.Max(o => o.Value.FirstOrDefault(o1 => o1.Name == info.Name)?.TotalMb).Value;

				var series = new Series("InUseMb_" + area.Name, data.Count)
				{
					ChartArea = area.Name,
					Color = Color.Red,
					ChartType = SeriesChartType.Area
				};

				chart.Series.Add(series);

				series.Points.DataBind(
					data.Select(o => new { o.Key, Value = o.Value.FirstOrDefault(o1 => o1.Name == info.Name) })
					.Select(o => new { o.Key, Value = o.Value?.InUseMb })
					.ToArray(),
					"Key", "Value", string.Empty);
			}
		}

		/// <summary>
		/// Draws a single chart of paging file usage, with the scale topped at the largest total
		/// size seen in the period.
		/// </summary>
		private void FillPagingFile(Dictionary<DateTime, TelemetryInfo.MemoryInfo> data)
		{
			divPagingFile.Visible = ShowPagingFile && data?.Count > 0;
			if (!divPagingFile.Visible)
				return;

			var chart = (FlotChart)LoadControl("../../../UserControls/FlotChart.ascx");
			chart.Width = Unit.Pixel(400);
			chart.Height = Unit.Pixel(300);
			divPagingFile.Controls.Add(chart);

			var area = new ChartArea("chartArea");
			area.AxisX.IntervalType = DateTimeIntervalType.Hours;
			area.AxisX.LabelStyle.Format = "HH:mm";
			area.AxisY.Minimum = 0;
			area.AxisY.Maximum = (double)data.Max(o => o.Value.TotalMb);
			chart.ChartAreas.Add(area);
			chart.Titles.Add(new Title
			{
				Name = "lblPagingFile",
				Text = GetLocalizedString("lblPagingFile.Text"),
				DockedToChartArea = area.Name
			});

			var series = new Series("InUseMb_" + area.Name, data.Count)
			{
				ChartArea = area.Name,
				Color = Color.Red,
				ChartType = SeriesChartType.Area
			};

			chart.Series.Add(series);

			series.Points.DataBind(data.Select(o => new { o.Key, Value = o.Value.InUseMb }).ToArray(), "Key", "Value", string.Empty);
		}

		/// <summary>
		/// Draws a single chart of memory in use, with the scale topped at the largest total memory
		/// seen in the period.
		/// </summary>
		private void FillMemory(Dictionary<DateTime, TelemetryInfo.MemoryInfo> data)
		{
			divMemory.Visible = ShowMemory && data?.Count > 0;
			if (!divMemory.Visible)
				return;

			var chart = (FlotChart)LoadControl("../../../UserControls/FlotChart.ascx");
			chart.Width = Unit.Pixel(400);
			chart.Height = Unit.Pixel(300);
			divMemory.Controls.Add(chart);

			var area = new ChartArea("chartArea");
			area.AxisX.IntervalType = DateTimeIntervalType.Hours;
			area.AxisX.LabelStyle.Format = "HH:mm";
			area.AxisY.Minimum = 0;
			area.AxisY.Maximum = (double)data.Max(o => o.Value.TotalMb);
			chart.ChartAreas.Add(area);
			chart.Titles.Add(new Title
			{
				Name = "lblMemory",
				Text = GetLocalizedString("lblMemory.Text"),
				DockedToChartArea = area.Name
			});

			var series = new Series("InUseMb_" + area.Name, data.Count)
			{
				ChartArea = area.Name,
				Color = Color.Red,
				ChartType = SeriesChartType.Area
			};

			chart.Series.Add(series);

			series.Points.DataBind(data.Select(o => new { o.Key, Value = o.Value.InUseMb }).ToArray(), "Key", "Value", string.Empty);
		}

		/// <summary>
		/// Builds one chart per processor from the first sample, sorted by name, each on a fixed
		/// 0–100 percent scale, and shows them in a tab control.
		/// </summary>
		private void FillCpu(Dictionary<DateTime, TelemetryInfo.CpuInfo[]> data)
		{
			divCpu.Visible = ShowCpu && data?.Count > 0;
			if (!divCpu.Visible)
				return;

			// Removes controls added by an earlier fill before the new tab is added.
			divCpu.Controls.Clear();

			var dataSource = new List<FlotChartInfo>();
			var processors = data.First().Value;
			foreach (TelemetryInfo.CpuInfo info in processors.OrderBy(o => o.Name))
			{
				var chart = new FlotChartInfo
				{
					Width = Unit.Pixel(400),
					Height = Unit.Pixel(300),
				};

				dataSource.Add(chart);

				var area = new ChartArea(info.Name);
				chart.ChartAreas.Add(area);
				chart.Titles.Add(new Title
				{
					Name = info.Name,
					Text = info.Name,
					DockedToChartArea = area.Name
				});

				area.AxisX.IntervalType = DateTimeIntervalType.Hours;
				area.AxisX.LabelStyle.Format = "HH:mm";
				area.AxisY.Minimum = 0;
				area.AxisY.Maximum = 100;

				var series = new Series("InUseMb_" + area.Name, data.Count)
				{
					ChartArea = area.Name,
					Color = Color.Red,
					ChartType = SeriesChartType.Area
				};

				chart.Series.Add(series);

				series.Points.DataBind(
					data.Select(o => new { o.Key, Value = o.Value.FirstOrDefault(o1 => o1.Name == info.Name) })
						.Select(o => new { o.Key, Value = o.Value?.PercentUssage })
						.ToArray(),
					"Key", "Value", string.Empty);
			}

			var tab = (FlotChartTab)LoadControl("../../../UserControls/FlotChartTab.ascx");
			tab.DataSource = dataSource;
			divCpu.Controls.Add(tab);
			tab.DataBind();
		}

		/// <summary>
		/// Maps the dropdown value to a time span; any other value throws, and FillData reports the
		/// exception.
		/// </summary>
		private TimeSpan GetPeriod()
		{
			switch (ddlTelemetryPeriod.SelectedValue)
			{
				case "1h":
					return TimeSpan.FromHours(1);

				case "6h":
					return TimeSpan.FromHours(6);

				case "24h":
					return TimeSpan.FromHours(24);

				case "2d":
					return TimeSpan.FromDays(2);

				case "1w":
					return TimeSpan.FromDays(7);

				default:
					throw new IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// Reruns the fill for the new period with the ids saved in ViewState; does nothing if
		/// FillData has never run for this control.
		/// </summary>
		protected void ddlTelemetryPeriod_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (ViewState["deviceId"] != null && ViewState["guid"] != null)
			{
				FillData((int)ViewState["deviceId"], (Guid)ViewState["guid"]);
			}
		}
	}
}
