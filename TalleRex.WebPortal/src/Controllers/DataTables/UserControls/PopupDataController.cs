/*
 * Returns the service levels for a popup dropdown as JSON. The action takes no parameters, so the
 * data manager alone decides the contents.
 */
using System.Collections.Generic;
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules.UserControls;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.DataTables.UserControls
{
    public class PopupDataController : ApiController
    {
        private readonly PopupDataModulesData _dataManager;

        public PopupDataController()
        {
            _dataManager = new PopupDataModulesData();
        }

        [Authorize]
        [HttpGet]
        public IHttpActionResult ServiceLevels()
        {
            var model = _dataManager.GetServiceLevels();

            // The result is wrapped as a plain sequence of dropdown items, not as a paged table
            // model.
            return JsonResultData<IEnumerable<KoDropdownModel>>.Build(model, Request);
        }
    }
}
