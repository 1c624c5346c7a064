/*
 * Fetches one page of audit log records for the selected panel user from the enterprise server,
 * returning the page's rows and passing the total match count out separately.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal
{
	public class AuditLogHelper
	{
		private DataSet dsLog;
		public DataTable GetAuditLogRecordsPaged(int maximumRows, int startRowIndex, string sortColumn, DateTime sStartDate, DateTime sEndDate, DateTime? tStartDate, DateTime? tEndDate, int packageId, int itemId, string itemName, string sourceName, string taskName, int customerID, int customerOrganizationID, bool isInformation, bool isWarning, bool isError, out int count)
		{
			// A nullable date wins when it has a value; otherwise its non-null partner is used, so
			// a null tEndDate falls back to sEndDate.
			DateTime startDate = tStartDate.HasValue ? tStartDate.Value : sStartDate;
			DateTime endDate = tEndDate.HasValue ? tEndDate.Value : sEndDate;
			dsLog = ES.Services.AuditLogArchive.GetAuditLogRecordsPaged(PanelSecurity.SelectedUserId, packageId, itemId, itemName, startDate, endDate, sourceName, taskName,customerID, customerOrganizationID, sortColumn, startRowIndex, maximumRows, isInformation, isWarning, isError, false);
			// Table 0 carries the total match count in its first cell, and table 1 carries the
			// page rows.
			count = (int)dsLog.Tables[0].Rows[0][0];
			return dsLog.Tables[1];					
		}
	}
}
