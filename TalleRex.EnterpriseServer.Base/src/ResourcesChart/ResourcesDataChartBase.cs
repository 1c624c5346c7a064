using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter;
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ResourcesChart
{
    /// <summary>
    /// Abstract class for resource chart data sets
    /// </summary>
    public abstract class ResourcesDataChartBase
    {
        /// <summary>
        /// Seeding from the current millisecond gives at most 1000 distinct seeds, so instances
        /// created close together can produce the same random colors.
        /// </summary>
        private readonly Random _random =
            new Random(DateTime.Now.Millisecond);

        protected readonly string[] Colors = {
            "rgb(255, 128, 128)",
            "rgb(0, 128, 255)",
            "rgb(255, 128, 192)",
            "rgb(192, 192, 192)",
            "rgb(128, 128, 128)",
            "rgb(255, 128, 64)",
            "rgb(0, 255, 64)",
            "rgb(0, 128, 192)",
            "rgb(0, 0, 255)",
            "rgb(128, 255, 255)",
            "rgb(128, 0, 255)",
            "rgb(128, 0, 0)",
            "rgb(128, 128, 0)",
            "rgb(255, 0, 0, 0.8)",
            "rgb(0, 0, 160)",
        };

        /// <summary>
        /// This palette is used when isBlazor is true; Colors is used otherwise.
        /// </summary>
        protected readonly string[] NewColors = new[]
        {
            "rgb(99, 149, 249)",
            "rgb(98, 218, 171)",
            "rgb(101, 119, 152)",
            "rgb(246, 192, 34)",
            "rgb(118, 102, 249)",
            "rgb(116, 203, 237)",
            "rgb(153, 103, 189)",
            "rgb(255, 157, 78)",
            "rgb(41, 153, 152)",
            "rgb(255, 158, 198)",
            "rgb(208, 223, 253)",
            "rgb(208, 244, 229)",
            "rgb(208, 214, 224)",
            "rgb(252, 236, 189)",
            "rgb(213, 208, 253)"
        };

        protected ResourcesDataChartBase()
        {
            // Items starts as an empty list, so every chart works with no data and returns
            // datasets with empty arrays.
            Items = new List<ResourcesItemChart>();
        }

        /// <summary>
        /// Billing period start
        /// </summary>
        public DateTime BillingPeriodStartUtc { get; set; }

        /// <summary>
        /// Items where to extract data from
        /// </summary>
        public List<ResourcesItemChart> Items { get; set; }

        /// <summary>
        /// Subscriptions available in the current billing period
        /// </summary>
        public PartnerSubscription[] Subscriptions { get; set; }

        /// <summary>
        /// Resources unit of measure
        /// </summary>
        public string Dimension { get; set; }

        /// <summary>
        ///  Currently category selected
        /// </summary>
        public string SelectedResourceCategory { get; set; }

        /// <summary>
        /// Currently resource group selected
        /// </summary>
        public string SelectedResourceGroup { get; set; }

        #region Public methods

        /// <summary>
        /// Obtiene el listado con todos los colores de la lista (para ser usados en leyendas por ejemplo)
        /// </summary>
        public List<string> GetColors
        {
            // This always uses the Colors palette and counts from 0 by item, not by category, so
            // it can differ from the colors the datasets actually get.
            get
            {
                var colorNumber = 0;
                return GetNextColorsList(ref colorNumber, Items.Count, false);
            }
        }

        /// <summary>
        /// Returns the list of datasets to be loaded in the doughnut
        /// </summary>
        /// <param name="isBlazor"></param>
        /// <returns>List containing the datasets and its colors</returns>
        public virtual List<ResourcesDatasetChart> GetDatasets(bool isBlazor = false)
        {
            return new List<ResourcesDatasetChart>();
        }

        /// <summary>
        /// Gets next colors from the color list; if the list is over, the color is ramdonized
        /// </summary>
        /// <param name="colorNumber">Color number position</param>
        /// <param name="resultSize">Number of colors required</param>
        /// <param name="newClors">If true, new weaker colors are uses (by default, the first colors are ramdonized)</param>
        /// <returns>List of colors to use for creating the chart</returns>
        protected List<string> GetNextColorsList(ref int colorNumber, int resultSize, bool newClors)
        {
            var colorsList = new List<string>();
            // Palette colors are used in order until the chosen array runs out. After that, each
            // slice gets a random color, and colorNumber stops advancing. For example, with 15
            // palette entries, slice 16 and later are random.
            for (var i = 0; i < resultSize; i++)
            {
                colorsList.Add(
                    colorNumber < (newClors ? NewColors.Length : Colors.Length)
                        ? (newClors ? NewColors[colorNumber++] : Colors[colorNumber++])
                        : $"rgb({_random.Next(255)}, {_random.Next(255)}, {_random.Next(255)})");
            }

            return colorsList;
        }
        #endregion
    }
}
