/*
 * Backs the audit log table and its detail popup. The table action copies the caller's culture
 * cookie into the filter before asking the audit data manager for a page. The detail action
 * fetches a single record from a separate data manager.
 */
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class AuditLogControlController : ApiController
    {
        private readonly AuditLogControlPortalModulesData _dataManager;
        /// <summary>
        /// Used only by GetInfo; the paged list goes through _dataManager.
        /// </summary>
        private readonly ESPortalModulesData _dataRecordManager;

        public AuditLogControlController()
        {
            _dataManager = new AuditLogControlPortalModulesData();
            _dataRecordManager = new ESPortalModulesData();
        }


        [Authorize]
        [HttpGet]
        public IHttpActionResult GetAuditLogControl([FromUri] AuditLogControlFilter filter)
        {
            try
            {
                // GetCookies returns only the header entries that hold a UserCulture cookie, so
                // null here means the browser sent none, and the filter keeps the culture value it
                // was bound with.
                CookieHeaderValue cookieVals = Request.Headers.GetCookies("UserCulture").FirstOrDefault();

                if (cookieVals != null)
                {
                    var cookie = cookieVals["UserCulture"];

                    filter.UserCulture = cookie.Value;
                }

                var model = _dataManager.GetAuditLogRecordsPaged(filter);
                return JsonResultData<PageDataTableModel>.Build(model, Request);
            }
            catch (Exception exception)
            {
                // A wrapped failure is rethrown as its inner exception, so callers see the
                // underlying error rather than the wrapper; otherwise the original is rethrown
                // with its stack intact.
                if (exception.InnerException != null)
                {
                    throw exception.InnerException;
                }

                throw;
            }
        }

        [Authorize]
        [HttpGet]
        public AuditModalLogRecord GetInfo(string recordid)
        {
            return _dataRecordManager.GetLogRecord(recordid);
        }
    }
}
