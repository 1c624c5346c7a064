/*
 * Base for chart builders that turn Items into datasets, using Dimension as the unit suffix and
 * the two Selected* properties as the current drill-down path. The base GetDatasets returns an
 * empty list. Subclasses override it and draw colors from GetNextColorsList.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.ResourcesChart
{
	public abstract class ResourcesDataChartBase
	{
		/// <summary>
		/// Seeded from the current millisecond, so random overflow colors usually differ between
		/// instances.
		/// </summary>
		private readonly Random _random = new Random(DateTime.Now.Millisecond);
		protected readonly string[] Colors = new string[] { "rgb(255, 128, 128)", "rgb(0, 128, 255)", "rgb(255, 128, 192)", "rgb(192, 192, 192)", "rgb(128, 128, 128)", "rgb(255, 128, 64)", "rgb(0, 255, 64)", "rgb(0, 128, 192)", "rgb(0, 0, 255)", "rgb(128, 255, 255)", "rgb(128, 0, 255)", "rgb(128, 0, 0)", "rgb(128, 128, 0)", "rgb(255, 0, 0, 0.8)", "rgb(0, 0, 160)" };

        protected ResourcesDataChartBase()
		{
			Items = new List<ResourcesItemChart>();
		}

		public DateTime BillingPeriodStartUtc { get; set; }
		public List<ResourcesItemChart> Items { get; set; }
		public string Dimension { get; set; }
        public string SelectedResourceCategory { get; set; }
        public string SelectedResourceGroup { get; set; }

        public virtual List<ResourcesDatasetChart> GetDatasets()
		{
			return new List<ResourcesDatasetChart>();
		}

		public List<string> GetColors
		{
			get
			{
				int i = 0;
				// Starts from the first palette entry on every read, giving one color per item.
				return GetNextColorsList(ref i, Items.Count);
			}
		}

		/// <summary>
		/// Uses the fixed palette in order, then random colors once it is used up. Example:
		/// colorNumber 13 and resultSize 4 give palette entries 13 and 14, leave the counter at 15,
		/// then add two random colors. The counter stops at Colors.Length, and each random channel
		/// is 0–254.
		/// </summary>
		protected List<string> GetNextColorsList(ref int colorNumber, int resultSize)
		{
			var colors = new List<string>();
			for (var i = 0; i < resultSize; i++)
			{
				colors.Add(colorNumber < Colors.Length
					? Colors[colorNumber++]
					: $"rgb({_random.Next(255)}, {_random.Next(255)}, {_random.Next(255)})");
			}

			return colors;
		}
	}
}
