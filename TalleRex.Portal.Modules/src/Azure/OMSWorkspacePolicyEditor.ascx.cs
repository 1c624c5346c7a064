/*
 * Stores four on/off options as "1" or "0" flags, each followed by ';', in the order application,
 * system, TalleRex, CYNEDEXAutopilot.
 */
using System;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using System.Text;

namespace TalleRex.Portal.Azure
{
    public partial class OMSWorkspacePolicyEditor : System.Web.UI.UserControl
    {
        #region Properties
        public string Value
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                sb.Append((chkApplication.Checked) ? "1" : "0").Append(";");
                sb.Append((chkSystem.Checked) ? "1" : "0").Append(";");
                sb.Append((chkTalleRex.Checked) ? "1" : "0").Append(";");
                sb.Append((chkCYNEDEXAutopilot.Checked) ? "1" : "0").Append(";");
                return sb.ToString();
            }
            set
            {
                try
                {
                    // Only "1" checks a box, and missing positions leave their checkbox as is. So
                    // "1;0;1" checks application and TalleRex, unchecks system and leaves
                    // CYNEDEXAutopilot unchanged. A null value throws in Split, and the catch
                    // leaves everything unchanged.
                    string[] values = value.Split(';');
                    if (values.Length > 0)
                    {
                        chkApplication.Checked = (values[0] == "1");
                    }
                    if (values.Length > 1)
                    {												
						chkSystem.Checked = (values[1] == "1");
					}

                    if (values.Length > 2)
                    {
						chkTalleRex.Checked = (values[2] == "1");
					}

                    if (values.Length > 3)
                    {
                        chkCYNEDEXAutopilot.Checked = (values[3] == "1");
                    }
                }
                catch { }
            }
        }
        #endregion

        #region Events

        protected void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
