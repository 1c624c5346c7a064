/*
 * Returns one execution log record, looked up by the id in the query string.
 */
using System.Web.Http;
using TalleRex.WebPortal.Code.PortalModules;
using TalleRex.WebPortal.Models;

namespace TalleRex.WebPortal.Controllers.DataTables
{
    public class AuditExecutionLogControlController : ApiController
    {
        private readonly ExecutionLogRecordPortalModulesData _recordManager;

        public AuditExecutionLogControlController()
        {
            _recordManager = new ExecutionLogRecordPortalModulesData();
        }
        
        [HttpGet]
        [Authorize]
        public AuditModalExecutionLogRecord GetInfo(string recordid)
        {
            // The record is returned as is, so Web API content negotiation serializes it, rather
            // than the JsonResultData wrapper the table actions use.
            return _recordManager.GetExecutionLogRecord(recordid);
        }
    }
}
