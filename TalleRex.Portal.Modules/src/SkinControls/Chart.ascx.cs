/*
 * Renders a Chart.js chart whose configuration, title, empty-state text, warning and legend are
 * fetched in the browser from ChartDataUrl, not built on the server. Page_Load adds the Chart.js
 * include and a shared tooltip positioner, then calls BindData on the first request. BindData
 * emits one startup script per control instance, with every placeholder swapped for the ClientID
 * of a server element or for the data URL. Legend links in the returned markup let the user
 * re-query the same URL with an extra suffix, which redraws the chart in place.
 */
using System;

namespace TalleRex.Portal.SkinControls
{
	public partial class Chart : WebPortalControlBase
	{
		public string ChartDataUrl { get; set; }
		public string ExternalText { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			// A hidden chart registers nothing, so neither the Chart.js include nor the tooltip
			// positioner reaches the page on its account.
			if (!Visible)
			{
				return;
			}

			Page.ClientScript.RegisterClientScriptInclude("chartjs", ResolveUrl("~/Scripts/plugin/chartjs/Chart.min.js"));

			// The type and key are fixed, so several charts on one page emit this positioner only
			// once. Any chart whose tooltip uses the 'custom' positioner places it at the
			// pointer's x and at y 0 on its canvas.
			Page.ClientScript.RegisterStartupScript(GetType(), "ChartCommonScript",
				@"<script type='text/javascript'>
	                Chart.Tooltip.positioners.custom = function(elements, eventPosition) {
                        var tooltip = this;
                        return {
                            x: eventPosition.x,
                            y: 0
                        };
                    }
                </script>");
			// BindData is called only on the first request. On a postback the per-chart script is
			// registered only if some other caller invokes BindData.
			if (!IsPostBack)
			{
				BindData();
				lblExternalText.Text = ExternalText ?? "";
			}
		}

		/// <summary>
		/// Builds the client script from a template in which tokens such as _ChartId and
		/// _ChartDataUrl stand for element IDs and the data URL. The script posts to the URL and
		/// builds the chart from data.config. When data.chartLegend is empty, it hides the legend
		/// column, widens the chart column from col-lg-6 to col-lg-12 and sets the canvas height to
		/// 200. The reload path after a legend click does not touch the warning element.
		/// </summary>
		public void BindData()
		{
			if (!Visible)
			{
				return;
			}

			// The key includes chart.ClientID, so each instance gets its own script. The
			// replacements also rename ctx_ChartId and chart_ChartId to names built from the
			// ClientID, which keeps the JavaScript variables of two charts on one page apart.
			Page.ClientScript.RegisterStartupScript(GetType(), "ChartScript_" + chart.ClientID,
					@"<script type='text/javascript'>
                    var ctx_ChartId = $('#_ChartId');
                    var chart_ChartId;
                    $.post('_ChartDataUrl',
                        function(data) {
                            $('#_Loading').hide();
                            $('#_WarningMessage').hide();
                            if(!data.chartLegend) {
                                $('#_divLegend').hide();
                                $('#_divChart').removeClass('col-lg-6');
                                $('#_divChart').addClass('col-lg-12');
                                $('#_ChartId').attr('height', 200);
                            }
                            chart_ChartId = new Chart(ctx_ChartId, data.config);
                            $('#_TitleId').html(data.chartTitle);
                            $('#_IsEmptyId').html(data.chartIsEmpty);
                            if (data.warningMessage) {
                                $('#_WarningMessage').show();
                                $('#_WarningMessage').html(data.warningMessage);
                            }
                            $('#_LegendId').html(data.chartLegend);
                        });
                    $('#_LegendId').on('click', 'a', function(){
                        var urlSuffix = $(this).attr('href')
                        $('#_LegendId').html('');
                        chart_ChartId.destroy();
                        $('#_Loading').show();
                        $.post('_ChartDataUrl'+urlSuffix,
                            function(data) {
                                $('#_Loading').hide();
                                if(!data.chartLegend) {
                                    $('#_divLegend').hide();
                                    $('#_divChart').removeClass('col-lg-6');
                                    $('#_divChart').addClass('col-lg-12');
                                    $('#_ChartId').attr('height', 200);
                                }
                                chart_ChartId = new Chart(ctx_ChartId, data.config);
                                $('#_TitleId').html(data.chartTitle);
                                $('#_IsEmptyId').html(data.chartIsEmpty);
                                $('#_LegendId').html(data.chartLegend);
                            });
                        return false;
                    });
                </script>"
						.Replace("_ChartId", chart.ClientID)
						.Replace("_ChartDataUrl", ChartDataUrl)
						.Replace("_TitleId", chartTitle.ClientID)
						.Replace("_IsEmptyId", chartIsEmpty.ClientID)
						.Replace("_WarningMessage", warningMessage.ClientID)
						.Replace("_LegendId", chartLegend.ClientID)
						.Replace("_Loading", loading.ClientID)
						.Replace("_divLegend", divLegend.ClientID)
						.Replace("_divChart", divChart.ClientID));
		}
	}
}
