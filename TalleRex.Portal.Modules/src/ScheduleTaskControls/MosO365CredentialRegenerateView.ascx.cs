/*
 * Edits two settings of a scheduled credential regeneration, a number of days held in a text box
 * and an apply-to-all checkbox, each loaded and saved under a string key.
 */
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls.ScheduleTaskView;

namespace TalleRex.Portal.ScheduleTaskControls {
    public class MosO365CredentialRegenerateView : EmptyView {
        protected Label lblDaysBeforeRegenerate;
        protected TextBox txtDaysBeforeRegenerate;
        protected Label lblApplyForAll;
        protected CheckBox cbApplyForAll;

        public override void SetParameters(ScheduleTaskParameterInfo[] parameters) {
            base.SetParameters(parameters);

            // These key literals are repeated in GetParameters and must stay identical there.
            SetParameter(txtDaysBeforeRegenerate, "VALIDITY_PERIOD");
            SetParameter(cbApplyForAll, "APPLY_FOR_ALL");
        }

        public override ScheduleTaskParameterInfo[] GetParameters() {
            ScheduleTaskParameterInfo validity = GetParameter(txtDaysBeforeRegenerate, "VALIDITY_PERIOD");
            ScheduleTaskParameterInfo applyforall = GetParameter(cbApplyForAll, "APPLY_FOR_ALL");

            return new[] { validity, applyforall };
        }
    }
}
