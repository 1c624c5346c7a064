/*
 * Shows several Flot charts as tabs by binding one list of FlotChartInfo to a header repeater and
 * a content repeater. As each content item binds, its FlotChart is filled from the matching info,
 * before that chart builds its script. FlotChartInfo carries the chart data, the size and a
 * generated id for the tab markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.UserControls
{
    public class FlotChartTab : UserControl
    {
        protected Repeater rptTabs;
        protected Repeater rptContent;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public List<FlotChartInfo> DataSource { get; set; }

        public override void DataBind()
        {
            base.DataBind();
            // Makes the first entry active when none is; entries that are already active are left
            // unchanged.
            if (DataSource != null && DataSource.Count > 0)
            {
                if (DataSource.All(o => !o.Active))
                {
                    DataSource[0].Active = true;
                }
            }
            rptContent.DataSource = DataSource;
            rptTabs.DataSource = DataSource;
            rptContent.DataBind();
            rptTabs.DataBind();
        }

        /// <summary>
        /// Appends the info's areas, legends and series to the item's FlotChart and copies its
        /// size. Header and footer items are skipped since they have no data item.
        /// </summary>
        protected void rptContent_OnItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                var e1 = (FlotChartInfo) e.Item.DataItem;
                var chart1 = (FlotChart) e.Item.FindControl("chart");
                chart1.ChartAreas.AddRange(e1.ChartAreas);
                chart1.Legends.AddRange(e1.Legends);
                chart1.Series.AddRange(e1.Series);
                chart1.Width = e1.Width;
                chart1.Height = e1.Height;
            }
        }
    }

    public class FlotChartInfo
    {
        /// <summary>
        /// Fixed when the instance is created, so TabId stays the same for the object's lifetime.
        /// </summary>
        private Guid _guid = Guid.NewGuid();

        public bool Active { get; set; }

        public List<Series> Series { get; } = new List<Series>();
        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();
        public List<Title> Titles { get; } = new List<Title>();
        public List<Legend> Legends { get; } = new List<Legend>();

        public string TabName
        {
            // Text of the first title, or null when there are no titles.
            get { return Titles.Select(o => o.Text).FirstOrDefault(); }
        }

        public string TabId
        {
            // Hex digits of the Guid behind an underscore, such as
            // "_3f2504e04f8941d39a0c0305e82c3301", so the id never starts with a digit.
            get { return "_" + _guid.ToString().Replace("-", "").Replace("}", "").Replace("{", ""); }
        }

        public Unit Height { get; set; } = Unit.Pixel(400);

        public Unit Width { get; set; } = Unit.Percentage(100);
    }
}
