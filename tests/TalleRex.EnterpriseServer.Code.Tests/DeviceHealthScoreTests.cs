using System;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class DeviceHealthScoreTests
    {
        private static readonly DateTime Start = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc);

        private static TelemetryAggregates ADayOfSamples(decimal cpuPercent)
        {
            var series = new DeviceTelemetrySeries();
            for (int i = 0; i < 24 * 12; i++)
            {
                series.Add(new TelemetryInfo
                {
                    Date = Start.AddMinutes(5 * i),
                    Cpu = new[] { new TelemetryInfo.CpuInfo { Name = "0", PercentUssage = cpuPercent } },
                    Memory = new TelemetryInfo.MemoryInfo { TotalMb = 16384, InUseMb = 4096 },
                    PagingFile = new TelemetryInfo.PagingFileInfo { TotalMb = 4096, InUseMb = 512 },
                    Drive = new[] { new TelemetryInfo.DriveInfo { Name = "C:", TotalMb = 500000, InUseMb = 100000 } },
                    TelemetrySendAttempts = 1
                });
            }
            return TelemetryAggregator.Aggregate(series, Start, Start.AddDays(1), 5);
        }

        [Fact]
        public void ADeviceRunningItsCpuFlatOutLosesTheCpuPointsAndNamesItAsTheWorstIssue()
        {
            var busy = HealthScoreCalculator.Compute(ADayOfSamples(97), null, null, null);
            var idle = HealthScoreCalculator.Compute(ADayOfSamples(10), null, null, null);

            Assert.False(busy.Suppressed);
            Assert.True(busy.Reasons.HasFlag(DexReason.Cpu));
            Assert.Equal(DexReason.Cpu, busy.WorstReason);
            Assert.StartsWith("High sustained CPU", busy.TopIssues[0]);
            Assert.False(idle.Reasons.HasFlag(DexReason.Cpu));
            Assert.True(busy.Overall < idle.Overall);
        }

        [Fact]
        public void WithoutAnySampleTheScoreIsSuppressedAndEveryTelemetryDimensionReportsNoData()
        {
            var result = HealthScoreCalculator.Compute(TelemetryAggregator.Aggregate(null, Start, Start.AddDays(1), 5), null, null, null);

            Assert.True(result.Suppressed);
            Assert.Equal(0, result.Overall);
            Assert.True(result.NoDataReasons.HasFlag(DexReason.Cpu | DexReason.DiskCapacity | DexReason.DiskPerformance));
        }

        [Fact]
        public void ASampleWithAnEmptyCpuEntryIsStillAddedAndAveragesTheCoresItHas()
        {
            var series = new DeviceTelemetrySeries();

            series.Add(new TelemetryInfo
            {
                Date = Start,
                Cpu = new[] { null, new TelemetryInfo.CpuInfo { Name = "0", PercentUssage = 40 } },
                Memory = new TelemetryInfo.MemoryInfo { TotalMb = 16384, InUseMb = 4096 }
            });

            Assert.Equal(new[] { 40d }, series.CpuPercent);
            Assert.Equal(new[] { 40d }, series.CpuCorePercent["0"]);
            Assert.Equal(new[] { 25d }, series.MemoryUsedPercent);
        }
    }
}
