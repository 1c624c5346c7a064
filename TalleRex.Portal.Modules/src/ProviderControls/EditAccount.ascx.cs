/*
 * Maps an FTP account's read and write permissions to two checkboxes. BindItem copies the
 * account's flags into the boxes, and SaveItem copies the checked states back onto the same kind
 * of account object.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.FTP;
using TalleRex.Providers.Base.FTP;
using TalleRex.Portal.SkinControls;

namespace TalleRex.Portal.ProviderControls
{
	public class CerberusFTP6_EditAccount : TalleRexControlBase, IFtpAccountEditControl
	{
		protected Label lblAccessRights;
		protected SimpleCheckBox chkRead;
		protected SimpleCheckBox chkWrite;

		/// <summary>
		/// Nothing is done on load; the checkboxes are filled only by BindItem.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
		}

		public void BindItem(FtpAccount item)
		{
			// Access rights.
			chkRead.Checked = item.CanRead;
			chkWrite.Checked = item.CanWrite;
		}

		public void SaveItem(FtpAccount item)
		{
			// Access rights.
			item.CanRead = chkRead.Checked;
			item.CanWrite = chkWrite.Checked;
		}
	}
}
