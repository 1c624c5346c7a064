/*
 * Keeps a list of map points in view state so that it survives postbacks, and exposes that list as
 * JSON along with an API key and a zoom level. Callers add points either as a decimal array or as
 * a comma-separated string. A point is skipped when its first two coordinates and its title match
 * an existing point.
 */
namespace TalleRex.Portal.ExchangeServer.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    using Newtonsoft.Json;

    public class GeoLocationViewer : UserControl
    {
        protected HtmlGenericControl map;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Rebinds on every request, including postbacks.
            DataBind();
        }

        protected ICollection<GeolocationPoint> Value
        {
            get
            {
                // Creates and stores the list on first access, so later calls to Add change the
                // stored instance.
                if (ViewState["Value"] == null)
                    ViewState["Value"] = new List<GeolocationPoint>();
                return (ICollection<GeolocationPoint>)ViewState["Value"];
            }
        }

        /// <summary>
        /// Marked serializable because instances are kept in view state.
        /// </summary>
        [Serializable]
        public class GeolocationPoint
        {
            public decimal[] Location { get; set; }

            public string Title { get; set; }

            public string Url { get; set; }
        }

        protected string JsonValue
        {
            get
            {
                return JsonConvert.SerializeObject(Value);
            }
        }

        public string ApiKey
        {
            get
            {
                return (string)ViewState["ApiKey"];
            }
            set
            {
                ViewState["ApiKey"] = value;
            }
        }

        public int Zoom
        {
            get
            {
                // Falls back to 10 when no zoom has been set.
                return (int?)ViewState["Zoom"] ?? 10;
            }
            set
            {
                ViewState["Zoom"] = value;
            }
        }

        public void Add(decimal[] location, string title, string url = null)
        {
            // A null location is ignored.
            if (location == null ||
                Value.Any(o => o.Location[0] == location[0] && o.Location[1] == location[1] && o.Title == title))
                return;

            Value.Add(new GeolocationPoint { Title = title, Location = location, Url = url });
        }

        public void Add(string location, string title, string url = null)
        {
            // For example, "52.5, 13.4" becomes [52.5, 13.4]; the invariant culture keeps the dot
            // as the decimal separator.
            Add(location.Split(',').Select(o => decimal.Parse(o.Trim(), CultureInfo.InvariantCulture)).ToArray(), title,
                url);
        }
    }
}
