/*
 * Returns a page of Office 365 settings rows to authorized callers, filtered by query-string
 * parameters and shaped as a JSON data table.
 */
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models.Filters;
using System.Web.Http;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.Settings
{
    [RoutePrefix("api/settings")]
	public class SettingsController : ApiController
    {
		/// <summary>
		/// Created once per controller instance and used for every request that instance handles.
		/// </summary>
		private readonly SettingsModulesData _dataManager;

        public SettingsController()
        {
           _dataManager = new SettingsModulesData();
        }

        [Route("o365settings")]
        [Authorize]
        [HttpGet]
        public IHttpActionResult GetO365Settings([FromUri]O365SettingsFilter filter)
        {
            var data = _dataManager.GetO365Settings(filter);
            return JsonResultData<PageDataTableModel>.Build(data, Request);
        }
    }
}
