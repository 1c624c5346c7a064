/*
 * Polls Cloudflare for activation of a domain's zone, rescheduling itself as a new one-time task
 * with growing delays. Polling stops when the zone is active, when public DNS already shows one of
 * the zone's nameservers, or when the attempt limit is reached. Each run reads package, service,
 * domain and attempt number from its parameters. It then picks an API token, queries the zone, and
 * compares the zone's expected nameservers with those resolved externally. ATTEMPT is the only
 * state carried between runs. The finally block deletes the current schedule when it is one-time,
 * so only the newly created follow-up remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Cloudflare;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    public sealed class CloudflareZoneActivationCheckTask : SchedulerTask
    {
        /// <summary>
        /// RescheduleIfNeeded stops once attempt reaches 11, so runs numbered 0 to 11 give at most
        /// twelve checks when the first run starts at 0.
        /// </summary>
        private const int MaxAttempts = 12;
        private readonly ITaskManager _taskManager;
        private readonly ISchedulerController _schedulerController;
        private readonly IPackageController _packageController;
        private readonly IUserController _userController;
        private readonly IServerController _serverController;
        private readonly IExternalDnsResolver _externalDnsResolver;

        public CloudflareZoneActivationCheckTask(
            ITaskManager taskManager,
            ISchedulerController schedulerController,
            IPackageController packageController,
            IUserController userController,
            IServerController serverController,
            IExternalDnsResolver externalDnsResolver)
        {
            _externalDnsResolver = externalDnsResolver;
            _taskManager = taskManager;
            _schedulerController = schedulerController;
            _packageController = packageController;
            _userController = userController;
            _serverController = serverController;
        }

        public override async Task DoWorkAsync()
        {
            var task = _taskManager.TopTask;
            // ToInt maps null or non-numeric values to 0. Missing ids therefore fail the guard
            // below, and a missing ATTEMPT counts as the first attempt.
            var packageId = ToInt(task.GetParamValue("PACKAGE_ID"));
            var serviceId = ToInt(task.GetParamValue("SERVICE_ID"));
            var domainName = (string)task.GetParamValue("DOMAIN_NAME");
            var attempt = ToInt(task.GetParamValue("ATTEMPT"));

            _taskManager.WriteParameter("PACKAGE_ID", packageId);
            _taskManager.WriteParameter("SERVICE_ID", serviceId);
            _taskManager.WriteParameter("DOMAIN_NAME", domainName);
            _taskManager.WriteParameter("ATTEMPT", attempt);

            try
            {
                // Missing parameters end the run without rescheduling, so a malformed task is not
                // retried.
                if (packageId <= 0 || serviceId <= 0 || string.IsNullOrWhiteSpace(domainName))
                {
                    _taskManager.WriteWarning("Cloudflare activation check skipped: missing parameters.");
                    return;
                }

                // The token comes from the owner's or parent owner's DNS policy when custom
                // credentials are enabled, otherwise from the service settings.
                var apiToken = GetEffectiveApiToken(packageId, serviceId);
                if (string.IsNullOrWhiteSpace(apiToken))
                {
                    _taskManager.WriteWarning("Cloudflare activation check skipped: API token is not configured.");
                    return;
                }

                CloudflareZoneLite zone;
                try
                {
                    var client = new CloudflareApiClientLite(apiToken);
                    zone = await client.GetZoneAsync(domainName);
                }
                catch (Exception exception)
                {
                    _taskManager.WriteWarning("Cloudflare activation check failed to query zone: " + exception.Message);
                    RescheduleIfNeeded(packageId, serviceId, domainName, attempt);
                    return;
                }

                if (zone == null)
                {
                    _taskManager.WriteWarning("Cloudflare zone '" + domainName + "' was not found yet.");
                    RescheduleIfNeeded(packageId, serviceId, domainName, attempt);
                    return;
                }

                // Expected nameservers are trimmed, stripped of a trailing dot and lower-cased, so
                // " NS1.Example.com. " becomes "ns1.example.com". Duplicates are then removed
                // regardless of case.
                var expected = (zone.NameServers ?? new List<string>())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(NormalizeNs)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // An active zone ends the polling without scheduling another check.
                if (string.Equals(zone.Status, "active", StringComparison.OrdinalIgnoreCase))
                {
                    _taskManager.Write("Cloudflare zone is active for '" + domainName + "'.");
                    return;
                }

                // Observed nameservers come from the external resolver. A failed lookup gives an
                // empty list, which falls through to the pending branch.
                var observed = GetAuthoritativeNs(domainName)
                    .Select(NormalizeNs)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();

                // A single matching nameserver counts as delegated, so polling stops even though
                // the zone status is not yet active.
                if (expected.Count > 0 && observed.Any(o => expected.Contains(o, StringComparer.OrdinalIgnoreCase)))
                {
                    _taskManager.Write($"Cloudflare nameservers detected for '{domainName}'. Zone status: {zone.Status ?? "unknown"}.");
                    return;
                }

                // With no expected nameservers reported, no comparison is possible, and only a
                // generic pending warning is logged before rescheduling.
                if (expected.Count > 0)
                {
                    _taskManager.WriteWarning(
                        $"Cloudflare zone is still pending nameserver update for '{domainName}'. " +
                        $"Expected: {string.Join(", ", expected)}. Observed: {(observed.Count > 0 ? string.Join(", ", observed) : "(none)")}.");
                }
                else
                {
                    _taskManager.WriteWarning("Cloudflare zone is pending nameserver update for '" + domainName + "'.");
                }

                RescheduleIfNeeded(packageId, serviceId, domainName, attempt);
            }
            finally
            {
                // Cleanup errors are swallowed so they cannot replace the outcome of the check.
                // Only schedules of type Once are deleted.
                try
                {
                    var schedule = _schedulerController.GetSchedule(task.ScheduleId);
                    if (schedule != null && schedule.ScheduleType == ScheduleType.Once)
                    {
                        _schedulerController.DeleteSchedule(schedule.ScheduleId);
                    }
                }
                catch
                {
                    // ignore cleanup errors
                }
            }
        }

        /// <summary>
        /// The next delay is BackoffSeconds at index attempt, clamped to the last entry. Attempt 0
        /// waits 60 seconds and attempt 1 waits 300, while attempt 10 uses min(10, 7) = 7, which is
        /// 3600. Attempt 11 logs a timeout instead of rescheduling.
        /// </summary>
        private void RescheduleIfNeeded(int packageId, int serviceId, string domainName, int attempt)
        {
            if (attempt >= MaxAttempts - 1)
            {
                _taskManager.WriteWarning("Cloudflare activation check timed out for '" + domainName + "'.");
                return;
            }

            var nextAttempt = attempt + 1;
            var index = Math.Min(attempt, BackoffSeconds.Length - 1);
            var waitSeconds = BackoffSeconds[index];

            _schedulerController.CreateOneTimeTask(
                packageId,
                "SCHEDULE_TASK_CLOUDFLARE_ZONE_ACTIVATION_CHECK",
                "Cloudflare zone activation check: " + domainName,
                new[]
                {
                    new TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParameterInfo
                    {
                        // All values are stored as strings; ToInt parses the ids and attempt back
                        // on the next run.
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "PACKAGE_ID",
                        ParameterValue = packageId.ToString()
                    },
                    new TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "SERVICE_ID",
                        ParameterValue = serviceId.ToString()
                    },
                    new TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "DOMAIN_NAME",
                        ParameterValue = domainName
                    },
                    new TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.String,
                        ParameterId = "ATTEMPT",
                        ParameterValue = nextAttempt.ToString()
                    }
                },
                3600,
                waitSeconds);
        }

        private IEnumerable<string> GetAuthoritativeNs(string domainName)
        {
            // An unsuccessful resolution returns an empty sequence rather than throwing, and blank
            // record data is dropped.
            var result = _externalDnsResolver.Resolve(domainName, DnsRecordType.NS, null);
            if (!result.Success)
            {
                return Array.Empty<string>();
            }

            return result.Records
                .Select(r => r.RecordData)
                .Where(v => !string.IsNullOrWhiteSpace(v))
                .ToArray();
        }

        /// <summary>
        /// The service's ApiToken is the default. If the package's DNS.CustomCredentials quota is
        /// nonzero, the owner's DNS provider policy token wins when set. Otherwise, if the parent
        /// package's quota is nonzero, the parent owner's token is used when set. Any exception
        /// while looking these up falls back to the service token.
        /// </summary>
        private string GetEffectiveApiToken(int packageId, int serviceId)
        {
            var policy = _serverController.GetServiceSettingsNoOverlay(serviceId);
            var serviceToken = policy?["ApiToken"];

            try
            {
                var package = _packageController.GetPackage(packageId);
                if (package == null)
                {
                    return serviceToken;
                }

                var quota = _packageController.GetPackageQuota(packageId, "DNS.CustomCredentials");
                if (quota != null && quota.QuotaAllocatedValue != 0)
                {
                    var ownerPolicy = _userController.GetUserSettingsBehalfOfUser(package.UserId, UserSettings.DNS_PROVIDER_POLICY);
                    if (!string.IsNullOrWhiteSpace(ownerPolicy?["ApiToken"]))
                    {
                        return ownerPolicy["ApiToken"];
                    }

                    // When the package's own quota is enabled, the parent package is never
                    // consulted, even if the owner has no token.
                    return serviceToken;
                }

                if (package.ParentPackageId > 0)
                {
                    var parentQuota = _packageController.GetPackageQuota(package.ParentPackageId, "DNS.CustomCredentials");
                    if (parentQuota != null && parentQuota.QuotaAllocatedValue != 0)
                    {
                        var parentPackage = _packageController.GetPackage(package.ParentPackageId);
                        if (parentPackage != null)
                        {
                            var ownerPolicy = _userController.GetUserSettingsBehalfOfUser(parentPackage.UserId, UserSettings.DNS_PROVIDER_POLICY);
                            if (!string.IsNullOrWhiteSpace(ownerPolicy?["ApiToken"]))
                            {
                                return ownerPolicy["ApiToken"];
                            }
                        }
                    }
                }
            }
            catch
            {
                // fall back to service token
            }

            return serviceToken;
        }

        /// <summary>
        /// Blank input becomes an empty string. Other input is trimmed, loses trailing dots and is
        /// lower-cased, so the later case-insensitive comparisons match formatting variants.
        /// </summary>
        private static string NormalizeNs(string ns)
        {
            if (string.IsNullOrWhiteSpace(ns))
            {
                return string.Empty;
            }

            ns = ns.Trim().TrimEnd('.').ToLowerInvariant();
            return ns;
        }

        /// <summary>
        /// A boxed int is returned as is; anything else is parsed from its string form, with 0 for
        /// null or unparsable text.
        /// </summary>
        private static int ToInt(object value)
        {
            if (value == null)
            {
                return 0;
            }

            if (value is int i)
            {
                return i;
            }

            return int.TryParse(value.ToString(), out var parsed) ? parsed : 0;
        }

        /// <summary>
        /// Delays in seconds indexed by attempt number; attempts past the last index reuse its
        /// value of 3600.
        /// </summary>
        private static readonly int[] BackoffSeconds = { 60, 300, 900, 3600, 3600, 3600, 3600, 3600 };
    }
}
