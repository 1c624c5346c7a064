/*
 * Task body that walks every organization under the current task's package, nested packages
 * included. For each one it reapplies the spam filtering policies stored in that organization's
 * Microsoft 365 security settings to Exchange Online. Organizations without Exchange Online, with
 * filtering off, with an override active, or already matching are skipped. A failure for one
 * organization is logged and the loop moves on.
 */
using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    public class ReapplyGlobalSpamFilteringTaskLogic : IReapplyGlobalSpamFilteringTaskLogic
    {
        private readonly ITaskManager _taskManager;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;

        public ReapplyGlobalSpamFilteringTaskLogic(
            ITaskManager taskManager,
            Defer<IOrganizationController> organizationController,
            Defer<IExchangeOnlineController> exchangeOnlineController)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
            _exchangeOnlineController = exchangeOnlineController;
        }

        public void Run()
        {
            var task = _taskManager.TopTask;
            var orgs = _organizationController.Value.GetOrganizations(task.PackageId, recursive: true);

            _taskManager.Write($"Organizations count: {orgs.Count}.");

            foreach (var org in orgs)
            {
                // Called before each organization, so a run can be interrupted between
                // organizations.
                _taskManager.InterruptionPoint();
                _taskManager.Write($"Start for Organization Id: '{org.Id}'. Org Name: '{org.Name}'.");

                try
                {
                    if (!_exchangeOnlineController.Value.IsExchangeOnlineExists(org.PackageId))
                    {
                        _taskManager.Write($"Exchange Online does not exist for Organization Id: '{org.Id}'. Skipping.");
                        continue;
                    }

                    var metadata = _organizationController.Value.GetOrganizationMicrosoft365SecuritySettings(org.Id);

                    // An organization is eligible only when SpamFilteringEnabled is true and the
                    // override flag is false, and missing settings also skip. For example, enabled
                    // with override true is skipped.
                    if (metadata?.SpamFilteringEnabled != true || metadata.SpamFilteringOverrideGlobalPolicy)
                    {
                        _taskManager.Write($"Organization Id: '{org.Id}' is not eligible (spam filtering disabled or override active). Skipping.");
                        continue;
                    }

                    // OverrideGlobalPolicy is fixed to false, matching the eligibility check
                    // above; the three policies come from the stored settings.
                    var eoSettings = new EsEoSpamFilteringConfigs
                    {
                        OverrideGlobalPolicy = false,
                        AntiMalwarePolicy = metadata.SpamFilteringAntiMalwarePolicy,
                        AntiPhishPolicy = metadata.SpamFilteringAntiPhishPolicy,
                        AntiSpamPolicy = metadata.SpamFilteringAntiSpamPolicy,
                    };

                    // Comparing first keeps reruns from reapplying matching settings, so only a
                    // mismatch reaches the configure call.
                    if (_exchangeOnlineController.Value.Microsoft365SecuritySpamFilteringSettingsIsConfigured(org.Id, eoSettings))
                    {
                        _taskManager.Write($"Spam filtering policy is already correctly configured for Organization Id: '{org.Id}'. Skipping.");
                        continue;
                    }

                    _exchangeOnlineController.Value.Microsoft365SecuritySpamFilteringSettingsConfigure(org.Id, eoSettings);

                    _taskManager.Write($"Successfully reapplied spam filtering policy for Organization Id: '{org.Id}'.");
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is thrown again so it ends the whole run instead of being
                    // logged as one organization's error.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with the organization id, and the loop continues
                    // with the next organization.
                    _taskManager.WriteError(ex, $"Error reapplying spam filtering policy for Organization Id: '{org.Id}'. Exception: {ex.Message}.");
                }
            }
        }
    }
}
