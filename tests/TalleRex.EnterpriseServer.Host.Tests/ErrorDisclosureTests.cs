using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Moq;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.BaseApiService;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using Xunit;

namespace TalleRex.EnterpriseServer.Host.Tests
{
    public class ErrorDisclosureTests
    {
        [Fact]
        public void An_unexpected_failure_behind_HideDetails_is_recorded_as_a_task_under_the_reference_it_answers_with()
        {
            var recorded = new List<BackgroundTask>();
            var auditLog = new Mock<IAuditLogController>();
            auditLog.Setup(a => a.CreateAuditLogEntry(It.IsAny<string>(), It.IsAny<BackgroundTask>()))
                .Callback<string, BackgroundTask>((_, task) => recorded.Add(task));

            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(auditLog.Object);
            var scope = services.BuildServiceProvider().CreateScope();

            var httpContext = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
            httpContext.Request.Method = "POST";
            httpContext.Request.Path = "/esOrganizations/GetOrganization";

            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { [ErrorDisclosurePolicy.HideDetailsSetting] = "true" })
                .Build();

            var failure = new InvalidOperationException("the mailbox store is offline");
            var providerLog = new ExternalLog();
            providerLog.Error("Get-Mailbox failed");
            failure.Data["ExternalLog"] = providerLog;

            var disclosure = new ErrorDisclosurePolicy(configuration).Evaluate(httpContext, failure, "GetOrganization");

            Assert.False(disclosure.ShowDetails);
            Assert.False(string.IsNullOrEmpty(disclosure.AuditReference));
            var task = Assert.Single(recorded);
            Assert.Equal("API", task.Source);
            Assert.Equal("UNHANDLED_ERROR", task.TaskName);
            Assert.Equal(disclosure.AuditReference, task.ItemName);
            Assert.Equal("GetOrganization", task.GetParamValue("Action"));
            Assert.Equal("POST /esOrganizations/GetOrganization", task.GetParamValue("Request"));
            Assert.Equal(2, task.Severity);
            Assert.Contains(task.Logs, l => l.Text == "the mailbox store is offline" && l.ExceptionStackTrace != null);
            Assert.Contains(task.Logs, l => l.Text == "ExternalLog: Get-Mailbox failed" && l.Severity == 2);
        }
    }
}
