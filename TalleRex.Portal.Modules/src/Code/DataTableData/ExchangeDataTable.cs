/*
 * Supplies Exchange data tables with the support service levels, fetched once when an instance is
 * built. It also resolves a level id to a level that is shown only when the package quotas allow
 * it. While _cntx is null, a level is hidden only when its name is empty.
 */
using System;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.DataTableData.ExchangeMailboxHelpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Code.Attributes.ApplicationModel;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData
{
    public class ExchangeDataTable : PageControlDataTable
    {
        protected PackageContext _cntx;
        protected ServiceLevel[] _serviceLevels;
        protected DateTime _timeStart;

        public ExchangeDataTable()
        {
            _timeStart = DateTime.Now;
            _serviceLevels = ES.Services.Organizations.GetSupportServiceLevels();
        }

        protected ServiceLevel GetServiceLevel(int levelId)
        {
            // An id with no match yields a new level with empty name and description, so the
            // result is never null and callers test LevelName instead.
            var serviceLevel = _serviceLevels.Where(x => x.LevelId == levelId).DefaultIfEmpty(new ServiceLevel { LevelName = "", LevelDescription = "" }).FirstOrDefault();
            var checkSerivceLevelQuota = !string.IsNullOrEmpty(serviceLevel.LevelName);
            if (_cntx != null)
            {
                // For a level named Gold the key is ServiceLevel.Gold; && short-circuits, so the
                // indexer below runs only when the key exists, and a zero allocation hides the
                // level.
                checkSerivceLevelQuota = checkSerivceLevelQuota && _cntx.Quotas.ContainsKey("ServiceLevel." + serviceLevel.LevelName);
                checkSerivceLevelQuota = checkSerivceLevelQuota && _cntx.Quotas["ServiceLevel." + serviceLevel.LevelName].QuotaAllocatedValue != 0;
            }
            if (!checkSerivceLevelQuota)
            {
                serviceLevel.LevelName = "";
                serviceLevel.LevelDescription = "";
            }
            return serviceLevel;
        }
    }
}
