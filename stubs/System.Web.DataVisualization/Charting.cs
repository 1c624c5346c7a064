// Stand-in for System.Web.DataVisualization's chart model (System.Web.UI.DataVisualization.Charting), which Mono does
// not ship: only the members the portal's charts (FlotChart, FlotChartTab, Telemetry, DeviceDetails) use. Nothing here draws: the
// portal renders the series with jQuery Flot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Line,
        Area,
        Pie
    }

    public enum DateTimeIntervalType
    {
        Auto,
        Hours
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; } = new double[0];
        public string AxisLabel { get; set; }
    }

    public class DataPointCollection : List<DataPoint>
    {
        /// <summary>
        /// One point per item of dataSource: X from its xField member (a date as an OLE Automation date), the Y values from
        /// the comma-separated yFields members. otherFields (custom attributes) are not kept.
        /// </summary>
        public void DataBind(IEnumerable dataSource, string xField, string yFields, string otherFields)
        {
            var yNames = (yFields ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
            foreach (var item in dataSource)
            {
                var props = TypeDescriptor.GetProperties(item);
                Add(new DataPoint
                {
                    XValue = ToDouble(props[xField]?.GetValue(item)),
                    YValues = yNames.Select(n => ToDouble(props[n]?.GetValue(item))).ToArray()
                });
            }
        }

        /// <summary>
        /// One point per x value, its Y values from the same position of each yValues list; a text x (a category) becomes the
        /// point's AxisLabel, numbered from 1 as its X (DeviceDetails' updates pie).
        /// </summary>
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            var ys = yValues.Select(y => y.Cast<object>().ToArray()).ToArray();
            var i = 0;
            foreach (var x in xValue)
            {
                var label = x as string;
                Add(new DataPoint { XValue = label != null ? i + 1 : ToDouble(x), AxisLabel = label, YValues = ys.Select(y => i < y.Length ? ToDouble(y[i]) : 0).ToArray() });
                i++;
            }
        }

        private static double ToDouble(object value)
        {
            if (value == null) return 0;
            if (value is DateTime date) return date.ToOADate();
            return Convert.ToDouble(value);
        }
    }

    public class Series
    {
        public Series() { }

        public Series(string name) { Name = name; }

        public Series(string name, int yValues) : this(name) { }

        public string Name { get; set; }
        public string ChartArea { get; set; }
        public Color Color { get; set; }
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Line;
        public DataPointCollection Points { get; } = new DataPointCollection();

        private readonly Dictionary<string, string> _customProperties = new Dictionary<string, string>();

        /// <summary>A custom property of the series (PieLabelStyle, PieLineColor, ...).</summary>
        public string this[string name]
        {
            get { return _customProperties.TryGetValue(name, out var value) ? value : null; }
            set { _customProperties[name] = value; }
        }

        public ChartDashStyle LabelBorderDashStyle { get; set; }
        public int BorderWidth { get; set; } = 1;
    }

    public class LabelStyle
    {
        public string Format { get; set; }
    }

    public class Axis
    {
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public DateTimeIntervalType IntervalType { get; set; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();
    }

    public class ChartArea
    {
        public ChartArea() { }

        public ChartArea(string name) { Name = name; }

        public string Name { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public ChartArea3DStyle Area3DStyle { get; } = new ChartArea3DStyle();
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }
    }

    public enum ChartDashStyle
    {
        NotSet
    }

    /// <summary>The chart's areas; one is found by its name (an area the chart does not hold is added under that name).</summary>
    public class ChartAreaCollection : List<ChartArea>
    {
        public ChartArea this[string name]
        {
            get
            {
                var area = Find(a => a.Name == name);
                if (area == null) Add(area = new ChartArea(name));
                return area;
            }
        }
    }

    public class Title
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string DockedToChartArea { get; set; }
    }

    public class Legend
    {
        public Legend() { }

        public Legend(string name) { Name = name; }

        public string Name { get; set; }
    }

    /// <summary>The chart control: its series, areas, titles and legends (the portal draws them itself).</summary>
    public class Chart : WebControl
    {
        public List<Series> Series { get; } = new List<Series>();
        public ChartAreaCollection ChartAreas { get; } = new ChartAreaCollection();
        public List<Title> Titles { get; } = new List<Title>();
        public List<Legend> Legends { get; } = new List<Legend>();
    }
}
