/*
 * Serves the IP address table and decides which of its columns are shown. The filter's pool number
 * is turned into an IPAddressPool value, the data manager builds the page, and column settings are
 * appended before the model is returned as JSON.
 */
using System;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code.PortalModules.TalleRex;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.WebPortal.Controllers.DataTables.TalleRex
{
    public class IPAddressesController : ApiController
    {
        private readonly IPAddressesPortalModulesData _dataManager;

        public IPAddressesController()
        {
            _dataManager = new IPAddressesPortalModulesData();
        }


        [Authorize]
        [HttpGet]
        public IHttpActionResult GetIPAddressesPaged([FromUri]IPAddressesFilter filter)
        {
            IPAddressPool pool;
            // Enum.TryParse accepts the pool's string form, including a bare number, so Pool 3
            // gives "3" and maps to the member with value 3; a string that does not parse leaves
            // the pool as None.
            if (!Enum.TryParse(filter.Pool.ToString(), out pool))
            {
                pool = IPAddressPool.None;
            }

            // ColumnConfigurations must be non-null on the returned model, because the steps below
            // add to it without checking.
            var model = _dataManager.GetIPAddressesPaged(filter);

            //column behaviour configurations
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration
            {
                ColumnName = "DefaultGateway",
                Visible = filter.Pool > 1
            });

            // The DefaultGateway rule above tests the raw number, so Pool 1 hides that column and
            // Pool 2 shows it; this column and the next two are hidden only for the
            // SslCertificates pool.
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration
            {
                ColumnName = "Comments",
                Visible = pool != IPAddressPool.SslCertificates
            });

            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration
            {
                ColumnName = "ServerName",
                Visible = pool != IPAddressPool.SslCertificates
            });

            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration
            {
                ColumnName = "chkSelectAll",
                Visible = pool != IPAddressPool.SslCertificates
            });

            return JsonResultData<PageDataTableModel>.Build(model, Request);
        }
    }
}
