using System.Web.UI.WebControls;

namespace TalleRex.Portal
{
    public partial class TalleRexModuleBase
    {
        /// <summary>Set by a screen that must offer no add actions (SharePoint Online's site collection editor when the
        /// tenant has no administrator).</summary>
        protected bool DisableAddControls { get; set; }

        /// <summary>Disables the given form controls (the buttons a screen cannot use in its current state).</summary>
        protected void DisableFormControls(params WebControl[] controls)
        {
            foreach (var control in controls)
            {
                if (control != null) control.Enabled = false;
            }
        }
    }
}
