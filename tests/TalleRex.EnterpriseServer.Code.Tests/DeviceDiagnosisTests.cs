using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    // The Windows agent area's rules that run without SQL Server: the device diagnosis digest as
    // DeviceDiagnosticAnalysisService reads it (the fleet view of a
    // finding, the validation of the model's answer against the digest) and the update dashboard's status.
    public class DeviceDiagnosisTests
    {
        private static readonly DateTime Collected = new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc);

        private static DiagnosisDigestIndex Digest() => DiagnosisDigestIndex.Parse(@"{
            ""schemaVersion"": 1, ""profile"": ""Standard"", ""generatedAtUtc"": ""2026-03-02T10:00:00Z"",
            ""device"": { ""name"": ""PC-17"" },
            ""findings"": [
              { ""category"": ""Driver"", ""severity"": ""High"", ""summary"": ""Driver \""netwtw10.sys\"" crashed 3 times"", ""t"": ""2026-03-02T09:00:00Z"" },
              { ""category"": ""Certificates"", ""severity"": ""Low"", ""summary"": ""Machine certificate expired"", ""t"": ""2026-03-01T09:00:00Z"" }
            ]
        }");

        [Fact]
        public void A_high_finding_reported_by_other_devices_gets_a_fleet_item_counting_them_once_each()
        {
            var digest = Digest();
            var signature = Assert.Single(digest.FleetCandidateSignatures);

            var rows = new[]
            {
                new DiagnosisFleetSignatureRow(signature, 2, 10, Collected.AddDays(-1)),
                new DiagnosisFleetSignatureRow(signature, 2, 10, Collected.AddDays(-2)),
                new DiagnosisFleetSignatureRow(signature, 3, 11, Collected.AddDays(-9)),
                // The device itself is never counted as another device.
                new DiagnosisFleetSignatureRow(signature, 1, 10, Collected.AddDays(-1)),
            };
            digest.AttachFleet(DiagnosisFleetAggregation.Aggregate(rows, 1, 10, Collected, true), 14);

            var fleet = Assert.Single(digest.Fleet);
            Assert.Equal("P1", fleet.Id);
            Assert.Contains("2 other devices", fleet.Label);
            Assert.Contains("1 in this organization, 1 elsewhere", fleet.Label);
            Assert.Contains("[P1]", digest.Render());
        }

        [Fact]
        public void A_healthy_answer_keeps_its_hygiene_causes_but_drops_the_ones_that_affect_the_user()
        {
            var digest = Digest();
            var driver = digest.Findings.Single(f => f.Label.Contains("Driver")).Id;
            var certificate = digest.Findings.Single(f => f.Label.Contains("Certificates")).Id;
            var answer = @"{ ""healthy"": true, ""summary"": ""Checked the findings; nothing degrades the machine."",
                ""healthEvidence"": [ { ""id"": """ + driver + @""" } ],
                ""causes"": [
                  { ""rank"": 1, ""title"": ""Wi-Fi driver crashes"", ""impact"": ""affects-user"", ""evidence"": [ { ""id"": """ + driver + @""" } ] },
                  { ""rank"": 2, ""title"": ""Expired machine certificate"", ""impact"": ""hygiene"", ""evidence"": [ { ""id"": """ + certificate + @""" } ] }
                ] }";

            var validation = DiagnosisValidator.Validate(answer, digest);

            Assert.True(validation.Accepted, validation.RejectionReason);
            var cause = Assert.Single(validation.Result.Causes);
            Assert.Equal("Expired machine certificate", cause.Title);
            Assert.Equal(DiagnosisImpact.Hygiene, cause.Impact);
        }

        [Fact]
        public void A_cause_whose_rank_is_not_a_number_is_rejected()
        {
            var digest = Digest();
            var driver = digest.Findings.Single(f => f.Label.Contains("Driver")).Id;
            var answer = @"{ ""summary"": ""The Wi-Fi driver keeps crashing."",
                ""causes"": [
                  { ""rank"": ""first"", ""title"": ""Wi-Fi driver crashes"", ""evidence"": [ { ""id"": """ + driver + @""" } ] }
                ] }";

            var validation = DiagnosisValidator.Validate(answer, digest);

            Assert.False(validation.Accepted);
            Assert.Contains("rank", validation.RejectionReason);
        }

        [Fact]
        public void The_update_dashboard_rates_a_device_by_its_worse_dimension_with_inclusive_day_limits()
        {
            Assert.Equal(WindowsUpdateDashboardStatus.Compliant, WindowsUpdateDashboardRules.GetQualityStatus(30, 30, 60));
            Assert.Equal(WindowsUpdateDashboardStatus.Exposed, WindowsUpdateDashboardRules.GetQualityStatus(60, 30, 60));
            var quality = WindowsUpdateDashboardRules.GetQualityStatus(61, 30, 60);

            Assert.Equal(WindowsUpdateDashboardStatus.NotCompliant,
                WindowsUpdateDashboardRules.GetOverallStatus(WindowsUpdateDashboardStatus.Compliant, quality));
            Assert.Equal(WindowsUpdateDashboardStatus.Unknown,
                WindowsUpdateDashboardRules.GetOverallStatus(WindowsUpdateDashboardStatus.Compliant, WindowsUpdateDashboardRules.GetQualityStatus(null, 30, 60)));
        }
    }
}
