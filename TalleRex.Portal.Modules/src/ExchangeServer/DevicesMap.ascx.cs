/*
 * Shows an organization's devices on a map. It loads every device of the current item, stops with
 * a warning if no map API key is set, and looks up the geolocation of each assigned organization
 * location in parallel. It then adds one marker per device that has a position, taken from its
 * location or, failing that, from the device's own info. Each marker carries the device name, its
 * current user and an edit link.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;

using TalleRex.WebPortal;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers;

using TalleRex.Portal.ExchangeServer.UserControls;
using Image = System.Drawing.Image;

namespace TalleRex.Portal.ExchangeServer
{
	public partial class DevicesMap : TalleRexModuleBase
	{
	    protected void Page_Load(object sender, EventArgs e)
	    {
            // Starts at offset 0 with int.MaxValue as the page size, so all devices come back in
            // one page.
            var devices =  ES.Services.WindowsAgent.GetDevicesPaged(PanelRequest.ItemID, null, null, null, 0, int.MaxValue, false, -1, null).Items;

	        geolocation.ApiKey = ES.Services.WindowsAgent.GetGeoLocationApiKey();
	        // With no key, no markers are added and only the warning is shown.
	        if (string.IsNullOrEmpty(geolocation.ApiKey))
	        {
                ShowWarningMessage("Please set \"Azure Maps Account API Key\" in Policy -> Hosted Organization -> Windows Agent Policy -> Default to see the Map");
	            return;
	        }

	        var orgService = ES.Services.Organizations;
	        // Keeps device/location pairs whose location id is set and nonzero, resolves each
	        // pair's geolocation in parallel and keys the results by location id.
	        var orgLocationsGeo = devices
	            .Where(o => o.OrganizationLocationId.GetValueOrDefault() != 0)
	            .Select(o => new {DeviceId=o.ItemID, LocationId = o.OrganizationLocationId.Value})
	            .Union(devices
                    .Where(o => o.OrganizationLocationId.GetValueOrDefault() != 0)
                    .Select(o => new {DeviceId=o.ItemID, LocationId = o.OrganizationLocationId.Value}))
	            .Distinct()
                .AsParallel()
                .Select(o => new{o.LocationId, GeoLocation = DevicesHelper.GetGeolocationByOrgLocationId(o.DeviceId, o.LocationId, geolocation.ApiKey, orgService) })
	            .ToDictionary(o=>o.LocationId, o => o.GeoLocation);

			foreach (var di in devices)
			{
				// A device with no location (null or 0) starts with no geolocation.
				var geo = di.OrganizationLocationId.GetValueOrDefault() == 0 ? null : orgLocationsGeo[di.OrganizationLocationId.Value];

				// Falls back to the geolocation held in the device's own info.
				if (string.IsNullOrEmpty(geo))
					geo = new DeviceInfoHelper(di.Info).GetGeoLocation();

				// Devices still without a position get no marker. The label is the name, followed
				// by the current user in parentheses when one is set.
				if (!string.IsNullOrEmpty(geo))
					geolocation.Add(geo, di.Name + " " + (string.IsNullOrEmpty(di.CurrentUser) ? "" : "(" + di.CurrentUser + ")"), 
						DevicesHelper.GetDeviceEditUrl(di.Guid.ToString(), di.ID, di.ItemID, "SpaceExchangeServer", di.PackageId));
			}
		}

	}
}
