/*
 * An HTTP handler that returns an organization's locations as JSON for a client-side picker. It
 * reads "itemId" from the request, loads that organization's locations and puts a synthetic "All
 * Locations" entry ahead of them. It then writes the list as a JSON array. On any exception it
 * writes a JSON error object in place of the array, so callers must check for the error object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using TalleRex.Portal.Code.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TalleRex.Portal.Code.Helpers
{
    public class LocationsHandler : TalleRexControlBase, IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            var sResult = "";
            try
            {
                // A missing itemId gives null, which converts to 0, while non-numeric text throws
                // and leads to the error response.
                var itemId = Convert.ToInt32(context.Request.Params["itemId"]);
                context.Response.ContentType = "text/plain";

                var locationModels = new List<LocationModel>();
                var locations = ES.Services.Organizations.GetOrganizationLocationsFromDb(itemId, true);
                // The value -1 marks "all"; it is the only entry with IsActive set, so it starts
                // out selected.
                locationModels.Add(new LocationModel { Text = "All Locations", Value = "-1", IsActive = true });

                // For locations with ids 5 and 7, the output has three entries, with values "-1",
                // "5" and "7".
                locationModels.AddRange(locations
                    .Select(organizationLocation => new LocationModel
                    {
                        Text = organizationLocation.LocationName ?? "Default",
                        Value = organizationLocation.Id.ToString(),
                        IsActive = false
                    }));
                sResult = JsonConvert.SerializeObject(locationModels, new KeyValuePairConverter());
                context.Response.Write(sResult);

            }
            catch (Exception)
            {               
                sResult = JsonConvert.SerializeObject(new { hasError = true, errorText = "Unable to load locations." });
                context.Response.Write(sResult);
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }

    internal class LocationModel
    {
        public string Value { get; set; }
        public string Text { get; set; }
        public bool IsActive { get; set; }
    }
}
