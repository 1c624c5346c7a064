/*
 * Parameter view for a scheduled task that takes no settings: it hands loaded parameters to the
 * base view, and GetParameters always returns an empty array.
 */
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls.ScheduleTaskView;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ScheduleTaskControls
{
    public class ChocoPackagesSyncView : EmptyView
    {
        public override void SetParameters(ScheduleTaskParameterInfo[] parameters)
        {
            base.SetParameters(parameters);
        }

        public override ScheduleTaskParameterInfo[] GetParameters()
        {
            return new ScheduleTaskParameterInfo[]
            {
                //no params
            };
        }
    }
}
