/*
 * Implements the settings interface with no fields of its own. Binding and saving do nothing, so
 * the caller's settings dictionary passes through unchanged.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ProviderControls
{
	public class StorageSpaceServices_Settings : TalleRexControlBase, IHostingServiceProviderSettings
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		}

		public void BindSettings(StringDictionary settings)
		{
		}

		public void SaveSettings(StringDictionary settings)
		{

		}
	}
}
