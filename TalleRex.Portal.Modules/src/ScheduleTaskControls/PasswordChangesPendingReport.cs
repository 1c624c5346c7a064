using System;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.ScheduleTaskControls
{
    /// <summary>
    /// Settings view for the pending password changes report; its only parameter is one e-mail
    /// address kept under the "EMAIL" id.
    /// </summary>
    public class PasswordChangesPendingReport : EmptyView
    {
        /// <summary>
        /// This id must match the parameter id the report task reads; renaming it here alone would
        /// orphan the stored value.
        /// </summary>
        private static readonly string EMAIL = "EMAIL";

        protected Label lblEmail;
        protected TextBox txtEmail;

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Handles the Init event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Page_Init(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Sets the parameters represented by specified entities.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {

            // The base call runs first, and only then is the e-mail box filled from the stored
            // "EMAIL" parameter.
            base.SetParameters(parameters);

            SetParameter(this.txtEmail, EMAIL);

        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <returns></returns>
        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            ScheduleTaskParameterInfo email =
                GetParameter(this.txtEmail, EMAIL);


            // Only one parameter is returned, so any other parameter the task defines is not saved
            // from this view.
            return new ScheduleTaskParameterInfo[] { email };
        }
    }
}
