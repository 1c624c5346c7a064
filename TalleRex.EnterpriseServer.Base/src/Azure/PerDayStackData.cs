/*
 * Collects stacked chart series for a billing period and gives each series added through
 * AddDataSet a color. Colors come from the fixed palette in order, then are random once the
 * palette runs out.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class PerDayStackData
    {
        /// <summary>
        /// Seeded from the current millisecond, so two instances created within the same
        /// millisecond produce the same random color sequence.
        /// </summary>
        private readonly Random _random = new Random(DateTime.Now.Millisecond);
        private int _colorNumber = 0;

        //Source: https://www.w3schools.com/colors/colors_names.asp
        protected readonly string[] Colors =
        {
            "rgb(255, 128, 128)", // LightCoral
            "rgb(0, 128, 255)", //DodgerBlue
            "rgb(255, 128, 192)", //LightPink
            "rgb(192, 192, 192)", //Silver
            "rgb(128, 128, 128)", //Gray
            "rgb(255, 128, 64)", //OrangeRed
            "rgb(0, 255, 64)", //LimeGreen
            "rgb(0, 128, 192)", //DodgerBlue
            "rgb(0, 0, 255)", //Blue
            "rgb(128, 255, 255)", //LightCyan
            "rgb(128, 0, 255)", //BlueViolet
            "rgb(128, 0, 0)", //Maroon
            "rgb(128, 128, 0)", //Olive
            "rgb(255, 0, 0, 0.8)", //Red with opacity
            "rgb(0, 0, 160)" //Navy
        };

        public DateTime BillingPeriodStartDate { get; set; }
        public List<StackData> DataSets { get; } = new List<StackData>();

        public string Currency { get; set; }

        public void AddDataSet(StackData dataSet)
        {
            // The counter advances only while palette colors remain. With 15 entries, the
            // sixteenth series onward gets random components from Next(255), each between 0 and
            // 254.
            var color = _colorNumber < Colors.Length 
                ? Colors[_colorNumber++] 
                : $"rgb({_random.Next(255)}, {_random.Next(255)}, {_random.Next(255)})";
            dataSet.Color = color;

            DataSets.Add(dataSet);
        }
    }

    public class StackData
    {
        public string StackName { get; set; }
        public string Color { get; set; }
        public List<double> Data { get; } = new List<double>();

    }
}
