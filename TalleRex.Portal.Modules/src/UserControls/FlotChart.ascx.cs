/*
 * Draws chart data held in server-side charting objects as a client-side Flot plot. Page_Load
 * registers the Flot script includes, serialises Series points plus axis, colour and legend
 * options to JSON, and emits a startup script that plots them into the ChartPanel div. When
 * RefreshInterval is non-zero, that script keeps polling RefreshUrl and appends the returned
 * points. When SaveDataInVewState is on, the merged data round-trips as JSON in the viewState
 * hidden field. The lists are only read while Page_Load builds the script, so callers must fill
 * them before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace TalleRex.Portal.UserControls
{
    public class FlotChart : UserControl
    {
        /// <summary>
        /// Epoch base for the millisecond timestamps that Flot's time axis uses.
        /// </summary>
        private static readonly DateTime Date1970 = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Normally supplied by the markup; when it is null, ChartPanel creates a replacement.
        /// </summary>
        protected Panel chart;
        /// <summary>
        /// Client script writes the plotted data into this field as JSON, and reads it back on the
        /// next load.
        /// </summary>
        protected HiddenField viewState;

        /// <summary>
        /// Fixed keys mean several charts on one page register each include only once; the core
        /// flot file comes before the plugins that extend it.
        /// </summary>
        public static void RegisterClientScriptInclude(Page page)
        {
            page.ClientScript.RegisterClientScriptInclude("jquery.flot.cust", page.ResolveUrl("~/Scripts/plugin/flot/jquery.flot.cust.min.js"));
            page.ClientScript.RegisterClientScriptInclude("jquery.flot.resize", page.ResolveUrl("~/Scripts/plugin/flot/jquery.flot.resize.min.js"));
            page.ClientScript.RegisterClientScriptInclude("jquery.flot.time", page.ResolveUrl("~/Scripts/plugin/flot/jquery.flot.time.min.js"));
            page.ClientScript.RegisterClientScriptInclude("jquery.flot.tooltip", page.ResolveUrl("~/Scripts/plugin/flot/jquery.flot.tooltip.min.js"));
            page.ClientScript.RegisterClientScriptInclude("jquery.flot.fillbetween", page.ResolveUrl("~/Scripts/plugin/flot/jquery.flot.fillbetween.min.js"));
            page.ClientScript.RegisterClientScriptInclude("jquery.flot.orderBar", page.ResolveUrl("~/Scripts/plugin/flot/jquery.flot.orderBar.min.js"));
            page.ClientScript.RegisterClientScriptInclude("jquery.flot.pie", page.ResolveUrl("~/Scripts/plugin/flot/jquery.flot.pie.min.js"));
        }

        /// <summary>
        /// Of these objects only the following are read: point X (an OLE date) and first Y value,
        /// series Name, ChartType and Color, each area's AxisY bounds, the first title's text, and
        /// whether any legend exists.
        /// </summary>
        public List<Series> Series { get; } = new List<Series>();
        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public List<Title> Titles { get; } = new List<Title>();
        public List<Legend> Legends { get; } = new List<Legend>();

        /// <summary>
        /// Delay in milliseconds between polls; the unset default of 0 is falsy in the script, so
        /// no polling starts.
        /// </summary>
        public int RefreshInterval
        {
            get { return ViewState["RefreshInterval"] != null ? (int) ViewState["RefreshInterval"] : 0; }
            set { ViewState["RefreshInterval"] = value; }
        }

        /// <summary>
        /// Polled endpoint; its JSON reply must map series indexes to arrays of [x, y] points.
        /// </summary>
        public string RefreshUrl
        {
            get { return ViewState["RefreshUrl"] != null ? (string) ViewState["RefreshUrl"] : null; }
            set { ViewState["RefreshUrl"] = value; }
        }

        public bool SaveDataInVewState
        {
            get { return ViewState["SaveDataInVewState"] != null && (bool) ViewState["SaveDataInVewState"]; }
            set { ViewState["SaveDataInVewState"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RegisterClientScriptInclude(Page);
            // Hidden charts register no scripts, but the includes above are still added.
            if (Visible)
            {
                // The key includes ClientID so every chart instance gets its own script. Braces
                // are doubled because of string.Format. Saved points are walked from the end and
                // unshifted unless their x is already present. For example, saved [[1,5],[2,6]]
                // with new [[2,7],[3,8]] gives [[1,5],[2,7],[3,8]]. The y bounds widen as points
                // merge. The loop hangs off div.intervalFunc, so rerunning the script starts no
                // second loop. The next poll is scheduled only after a reply or an error, so
                // requests never overlap.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), " FlotChart_" + ClientID, string.Format(@"<script>
try{{
    (function(){{
        var data = {0};
        var options = {1};
        var refreshInterval = {2};
        var clientId= '{3}';
        var refreshUrl = '{4}';
        var saveDataInVewState = {5};
        var viewStateId= '{6}';

        if (saveDataInVewState) {{
            if ($('#' + viewStateId).val()) {{
                var values = JSON.parse($('#' + viewStateId).val());
                for(var series in values)
                    for(var val = values[series].data.length-1; val>=0; val--){{
                        if (data[series].data.some(function(p){{return p[0] === values[series].data[val][0];}}))
                            continue;
                        data[series].data.unshift(values[series].data[val]);
                        options.yaxis.max=Math.max(options.yaxis.max, values[series].data[val][1]);
                        options.yaxis.min=Math.min(options.yaxis.min, values[series].data[val][1]);
                    }}
            }}
            $('#' + viewStateId).val(JSON.stringify(data));
        }}
        $.plot($('#' + clientId), data, options);

        if (refreshInterval){{
            var div = $('#' + clientId).get(0);
            if (!div.intervalFunc) {{
                div.intervalFunc = function(){{
                    $.ajax({{
                        type: 'post',
                        dataType: 'json',
                        async: true,
                        url: refreshUrl,
                        success: function (values) {{
                            setTimeout(div.intervalFunc, refreshInterval);
                            for(var series in values)
                                for(var val in values[series]){{
                                    data[series].data.push(values[series][val]);
                                    if (data[series].data.length > 1 && data[series].data[data[series].data.length-2][0] > data[series].data[data[series].data.length-1][0]) {{
                                        data[series].data = data[series].data.sort(function(a,b){{return a[0]-b[0]}});
                                    }}
                                    options.yaxis.max=Math.max(options.yaxis.max,values[series][val][1]);
                                    options.yaxis.min=Math.min(options.yaxis.min,values[series][val][1]);
                                }}
                            if (saveDataInVewState)
                                $('#' + viewStateId).val(JSON.stringify(data));
                            $.plot($('#' + clientId), data, options);
                            var canvas = $('#' + clientId).find('canvas').get(0);
                            if (canvas.refreshTitle)
                                canvas.refreshTitle();
                        }},
                        error: function () {{
                            setTimeout(div.intervalFunc, refreshInterval);
                        }}
                    }});
                }};
                setTimeout(div.intervalFunc, refreshInterval);
            }}
        }}
    }})();
    
}}
 catch(e) {{
    alert('FlotChart data script error: ' + (e.message ? (e.name + ':' + e.message + '\n' + e.stack): e.toString()));
    throw e;
}}
</script>",
                    JsonConvert.SerializeObject(Data),
                    JsonConvert.SerializeObject(Options),
                    RefreshInterval,
                    ChartPanel.ClientID,
                    RefreshUrl,
                    SaveDataInVewState.ToString().ToLower(),
                    viewState.ClientID), false);
                // Only the first title is drawn, JS-string-encoded and centred 35px from the
                // canvas top. It needs the canvas created by $.plot in the data script. Storing
                // refreshTitle on the canvas lets each refresh redraw the title after a replot.
                if (Titles.Any())
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), " FlotChart_" + ClientID + "_Title",
                        @"<script>
try{
    (function(){
        var c = $('#" + ChartPanel.ClientID + @"').find('canvas').get(0);
        c.refreshTitle = function(){
            var canvas = c.getContext('2d');
            canvas.font = '20px sans-serif';
            canvas.textAlign = 'center';
            canvas.fillText('" + Titles.Select(o => o.Text).Select(o => HttpUtility.JavaScriptStringEncode(o)).First() + @"', c.width / 2, 35);
        };
        c.refreshTitle();
    })();
}
 catch(e) {
    alert('FlotChart title script error: ' + (e.message ? (e.name + ':' + e.message + '\n' + e.stack): e.toString()));
    throw e;
}
</script>", false);
            }
        }

        /// <summary>
        /// Created on first use at 100% by 400px and added to Controls. Height and Width both go
        /// through here, so they always act on the same panel.
        /// </summary>
        private Panel ChartPanel
        {
            get
            {
                if (chart == null)
                {
                    chart = new Panel {Width = Unit.Percentage(100), Height = Unit.Pixel(400)};
                    Controls.Add(chart);
                }
                return chart;
            }
        }

        public Unit Height
        {
            get { return ChartPanel.Height; }
            set { ChartPanel.Height = value; }
        }

        public Unit Width
        {
            get { return ChartPanel.Width; }
            set { ChartPanel.Width = value; }
        }

        /// <summary>
        /// Milliseconds since 1970-01-01; for example, 1970-01-02 00:00 gives 86,400,000.
        /// </summary>
        public static double ConvertDateTime(DateTime data)
        {
            return (data - Date1970).TotalMilliseconds;
        }

        /// <summary>
        /// Each series becomes an object with data, Name and lines. X goes from an OLE date through
        /// FromOADate to epoch milliseconds, so XValue 25569 (1970-01-01) becomes 0. Only the first
        /// Y value is kept. Area charts get a fill fading from opacity 0.1 to 0.13; other types
        /// draw lines only.
        /// </summary>
        private object Data
        {
            get
            {
                return Series.Select(o => new
                {
                    data = o.Points.Select(o1 => new double[] {(DateTime.FromOADate(o1.XValue) - Date1970).TotalMilliseconds, o1.YValues.First()}).ToArray(),
                    o.Name,
                    lines = new {show = true, lineWidth = 1, fill = o.ChartType == SeriesChartType.Area, fillColor = new {colors = new[] {new {opacity = 0.1}, new {opacity = 0.13}}}}
                }).ToArray();
            }
        }

        /// <summary>
        /// Y bounds come from the first ChartArea, or 0 for both when there is none. Colours follow
        /// series order as #RRGGBB with alpha dropped, so (255, 0, 128) becomes "#FF0080". The
        /// legend shows top-right only when any Legend was added.
        /// </summary>
        private object Options
        {
            get
            {
                return new
                {
                    xaxis = new
                    {
                        mode = "time"
                    },
                    yaxis = new
                    {
                        min = ChartAreas.Select(o => o.AxisY.Minimum).FirstOrDefault(),
                        max = ChartAreas.Select(o => o.AxisY.Maximum).FirstOrDefault()
                    },
                    colors = Series.Select(o => "#" + o.Color.R.ToString("X2") + o.Color.G.ToString("X2") + o.Color.B.ToString("X2")).ToArray(),
                    legend = new
                    {
                        show = Legends.Any(),
                        position = "ne",
                        margin = new[] {5, 10},
                        opacity = 1
                    }
                };
            }
        }
    }
}
