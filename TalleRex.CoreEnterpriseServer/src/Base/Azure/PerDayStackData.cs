/*
 * Builds stacked per-day chart data, where AddDataSet gives each StackData a color and appends it
 * to DataSets. The first fifteen data sets take the fixed palette in order, and later ones get
 * random RGB colors. StackData holds a name, its list of values and the assigned color.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.Azure
{
    public class PerDayStackData
    {
        private int _colorNumber;

        public DateTime BillingPeriodStartDate { get; set; }

        public List<StackData> DataSets { get; }

        public string Currency { get; set; }


        protected readonly string[] Colors =
        {
            "rgb(255, 128, 128)", "rgb(0, 128, 255)", "rgb(255, 128, 192)", "rgb(192, 192, 192)", "rgb(128, 128, 128)",
            "rgb(255, 128, 64)", "rgb(0, 255, 64)", "rgb(0, 128, 192)", "rgb(0, 0, 255)", "rgb(128, 255, 255)",
            "rgb(128, 0, 255)", "rgb(128, 0, 0)", "rgb(128, 128, 0)", "rgb(255, 0, 0, 0.8)", "rgb(0, 0, 160)"
        };

        /// <summary>
        /// Seeded from the current millisecond (0–999), so instances created at the same
        /// millisecond value produce the same random color sequence.
        /// </summary>
        private readonly Random _random = new Random(DateTime.Now.Millisecond);

        public PerDayStackData()
        {
            DataSets = new List<StackData>();
        }

        public void AddDataSet(StackData dataSet)
        {
            // _colorNumber advances only while the palette lasts; Random.Next(255) returns 0–254,
            // so a random channel never reaches 255.
            var newColor = _colorNumber < Colors.Length
                ? Colors[_colorNumber++]
                : String.Format("rgb({0}, {1}, {2})", _random.Next(255), _random.Next(255), _random.Next(255));

            // This overwrites any Color the caller had already set on the data set.
            dataSet.Color = newColor;

            DataSets.Add(dataSet);
        }
    }

    public class StackData
    {
        public string StackName { get; set; }
        public List<double> Data { get; }
        public string Color { get; set; }

        public StackData()
        {
            Data = new List<double>();
        }
    }
}
