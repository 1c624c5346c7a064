using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.InformationProtection;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // AzureDataProvider's rating of Azure backup items and the shared MIP context, without SQL Server or the cloud.
    public class AzureBackupAndMipTests
    {
        private static ITaskManager TaskManager()
        {
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(global::System.Reflection.DispatchProxy.Create<IDataProvider, TaskManagerTests.DataProviderRecorder>());
            return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
        }

        private static readonly AzureBackupPolicy Policy = new AzureBackupPolicy
        {
            MaxLastSeenDaysCount = 2, MinRestorePointsCount = 5, MaxDiskLastSeenDaysCount = 2, MinDiskRestorePointsCount = 5
        };

        [Fact]
        public void AVmBackedUpRecentlyWithTooFewRecoveryPointsIsAWarning()
        {
            var item = new AzureProtectedItem
            {
                Type = AzureProtectedItemType.Vm,
                Vm = new VmProperties { LastBackupTime = DateTime.UtcNow.AddHours(-3), RecoveryPoints = new AzureRecoveryPoint[2] }
            };

            var result = AzureDataProvider.GetProtectedItemResult(TaskManager(), item, Policy, out var category, out var points, out _);

            Assert.Equal(AzureBackupReportResult.Warning, result);
            Assert.Equal(AzureBackupReportResultCategory.RestorePointCountNotEnough, category);
            Assert.Equal(2, points);
        }

        [Fact]
        public void ADpmWithAStaleCloudCopyAndNoDiskCopyCarriesBothFindings()
        {
            var item = new AzureProtectedItem
            {
                Type = AzureProtectedItemType.Dpm,
                Dpm = new DpmProperties
                {
                    CloudRecoveryPointStats = new AzureRecoveryPointStats { Latest = DateTime.UtcNow.AddDays(-10), Total = 9 },
                    DiskRecoveryPointStats = new AzureRecoveryPointStats()
                }
            };

            var result = AzureDataProvider.GetProtectedItemResult(TaskManager(), item, Policy, out var category, out _, out _);

            Assert.Equal(AzureBackupReportResult.Error, result);
            Assert.Equal(AzureBackupReportResultCategory.LastSeenDaysCountError | AzureBackupReportResultCategory.DiskLastStatusError, category);
        }

        [Fact]
        public void TheMipContextIsSharedUntilTheApplicationChanges()
        {
            using var service = new MipContextService();
            var first = service.GetMipContext(new ApplicationInfo { ApplicationId = "app", ApplicationName = "Panel", ApplicationVersion = "1" });

            var again = service.GetMipContext(new ApplicationInfo { ApplicationId = "app", ApplicationName = "Panel", ApplicationVersion = "2" });
            var other = service.GetMipContext(new ApplicationInfo { ApplicationId = "app", ApplicationName = "Other" });

            Assert.Same(first, again);
            Assert.NotSame(first, other);
        }
    }
}
