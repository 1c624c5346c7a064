/*
 * A base user control for scheduled task parameter views. SetParameters stores the task's
 * parameters, and the protected SetParameter overloads look each one up by id to fill a control,
 * using DefaultValue when no value is set. The GetParameter overloads turn control state back into
 * id/value pairs. This base view has no inputs: GetParameters returns an empty array and new
 * schedules get no parameters. Overrides supply the real controls.
 */
namespace TalleRex.Portal.UserControls.ScheduleTaskView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using TalleRex.Portal.Code.Framework;
    using TalleRex.EnterpriseServer;

    public class EmptyView : System.Web.UI.UserControl, ISchedulerTaskView
    {
        /// <summary>
        /// This stays null until SetParameters runs, so every SetParameter helper needs
        /// SetParameters to have been called first.
        /// </summary>
        List<ScheduleTaskParameterInfo> input;

        protected System.Web.UI.WebControls.Label lblNoConfiguration;

        #region ISchedulerTaskView members

        public virtual void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            // Copies the array into a new list, so later changes to the caller's array do not
            // reach it. A null array makes the List constructor throw.
            input = new List<ScheduleTaskParameterInfo>(parameters);
        }

        public virtual ScheduleTaskParameterInfo[] GetParameters()
        {
            // Ignores any controls and always returns an empty array.
            return new List<ScheduleTaskParameterInfo>().ToArray();
        }

        public virtual bool AllowSetParrametersForNewSchedule
        {
            // by default all scheduler's tasks have no input parameters
            get { return false; }
        }

        #endregion

        #region Protected members

        protected ScheduleTaskParameterInfo FindParameterById(string id)
        {
            // Matches ParameterId exactly and returns the first hit, or the default value when
            // none matches. The helpers use the result without checking it, so the id must be
            // present.
            return input.Find(param => param.ParameterId == id);
        }

        protected void SetParameter(System.Web.UI.WebControls.TextBox control, string parameterName)
        {
            var parameter = FindParameterById(parameterName);
            control.Text = string.IsNullOrEmpty(parameter.ParameterValue) ? parameter.DefaultValue : parameter.ParameterValue;
        }

        protected void SetParameter(System.Web.UI.WebControls.DropDownList control, string parameterName)
        {
            var parameter = FindParameterById(parameterName);
            control.Items.Clear();
            // DefaultValue holds the option list, parsed into key/value pairs for item text and
            // value, while ParameterValue names the selected option. Clearing first keeps repeated
            // calls from adding the options twice.
            Utils.ParseGroup(parameter.DefaultValue).ForEach(i => control.Items.Add(new System.Web.UI.WebControls.ListItem(i.Key, i.Value)));
            Utils.SelectListItem(control, parameter.ParameterValue);
        }

        protected void SetParameter(TalleRex.Portal.SkinControls.BootstrapDropDownList control, string parameterName)
        {
            var parameter = FindParameterById(parameterName);
            control.Items.Clear();
            Utils.ParseGroup(parameter.DefaultValue).ForEach(i => control.Items.Add(new System.Web.UI.WebControls.ListItem(i.Key, i.Value)));
            Utils.SelectListItem(control, parameter.ParameterValue, false);
        }

        protected void SetParameter(System.Web.UI.WebControls.CheckBox control, string parameterName)
        {
            var parameter = FindParameterById(parameterName);
            // An empty value falls back to DefaultValue. Convert.ToBoolean accepts "True" or
            // "False" in any case and throws FormatException for other text.
            control.Checked = string.IsNullOrEmpty(parameter.ParameterValue) ? Convert.ToBoolean(parameter.DefaultValue) : Convert.ToBoolean(parameter.ParameterValue);
        }

        protected void SetParameter(System.Web.UI.WebControls.RadioButton controlYes, System.Web.UI.WebControls.RadioButton controlNo, string parameterName)
        {
            var parameter = FindParameterById(parameterName);
            controlYes.Checked = string.IsNullOrEmpty(parameter.ParameterValue) ? Convert.ToBoolean(parameter.DefaultValue) : Convert.ToBoolean(parameter.ParameterValue);
            // The No button is always set to the opposite of Yes, so exactly one of the pair is
            // checked.
            controlNo.Checked = !controlYes.Checked;
        }

        protected ScheduleTaskParameterInfo GetParameter(System.Web.UI.WebControls.TextBox control, string parameterName)
        {
            // Only the id and value are set. DefaultValue and the other fields keep their
            // defaults.
            return new ScheduleTaskParameterInfo() { ParameterId = parameterName, ParameterValue = control.Text };
        }

        protected ScheduleTaskParameterInfo GetParameter(System.Web.UI.WebControls.DropDownList control, string parameterName)
        {
            return new ScheduleTaskParameterInfo() { ParameterId = parameterName, ParameterValue = control.SelectedValue };
        }

        protected ScheduleTaskParameterInfo GetParameter(TalleRex.Portal.SkinControls.BootstrapDropDownList control, string parameterName)
        {
            return new ScheduleTaskParameterInfo() { ParameterId = parameterName, ParameterValue = control.SelectedValue };
        }

        protected ScheduleTaskParameterInfo GetParameter(System.Web.UI.WebControls.CheckBox control, string parameterName)
        {
            // Checked.ToString() gives "True" or "False", which Convert.ToBoolean in SetParameter
            // reads back.
            return new ScheduleTaskParameterInfo() { ParameterId = parameterName, ParameterValue = control.Checked.ToString() };
        }

        #endregion
    }
}
