/*
 * Configures a task that sends a device command, storing the chosen command type, its serialized
 * form and a device count. SetParameters restores the command selection and the count from stored
 * parameters. GetParameters rebuilds all three values from the controls.
 */
using System;
using System.Linq;
using TalleRex.Components;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.RemoteDesktopServices;
using Newtonsoft.Json;
using ListItem = System.Web.UI.WebControls.ListItem;

namespace TalleRex.Portal.ScheduleTaskControls
{
	public partial class SendDeviceCommand : UserControls.ScheduleTaskView.EmptyView
	{
		public const string COMMAND_TYPE = "COMMAND_TYPE";
		public const string SERIALIZED_CONTENT = "SERIALIZED_CONTENT";
		public const string DEVICES_COUNT = "DEVICES_COUNT";

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
		{
			base.SetParameters(parameters);

			if (parameters.Any(o => o.ParameterId == COMMAND_TYPE && !String.IsNullOrEmpty(o.ParameterValue)))
			{
				ddlCommand.SelectedValue = parameters.First(o => o.ParameterId == COMMAND_TYPE).ParameterValue;
			}
			else
			{
				// With no stored command type, or an empty one, the second dropdown item is
				// selected.
				ddlCommand.SelectedIndex = 1;
			}

			if (parameters.Any(o => o.ParameterId == DEVICES_COUNT))
			{
				txtDevicesCount.Text = parameters.First(o => o.ParameterId == DEVICES_COUNT).ParameterValue;
			}
		}

		public override ScheduleTaskParameterInfo[] GetParameters()
		{
			// The serialized content is a default instance of the selected type written as JSON.
			// Each dropdown value must therefore be a type name Type.GetType can resolve, with a
			// public parameterless constructor, or instance creation throws.
			return new[]
			{
				new ScheduleTaskParameterInfo()
				{
					ParameterId = COMMAND_TYPE,
					ParameterValue = ddlCommand.SelectedValue
				},
				new ScheduleTaskParameterInfo()
				{
					ParameterId = SERIALIZED_CONTENT,
					ParameterValue = JsonConvert.SerializeObject(Activator.CreateInstance(Type.GetType(ddlCommand.SelectedValue)))
				},
				new ScheduleTaskParameterInfo()
				{
					ParameterId = DEVICES_COUNT,
					ParameterValue = txtDevicesCount.Text
				}
			};
		}
	}
}
