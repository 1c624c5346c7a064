using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Tasks;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class DocumentationAccessRequestTests
    {
        private static readonly Guid KnownToken = Guid.NewGuid();

        // Knows one confirmation token (pincode "AB12"); records every call.
        public class TokenStore : global::System.Reflection.DispatchProxy
        {
            public readonly List<string> Calls = new List<string>();

            protected override object Invoke(global::System.Reflection.MethodInfo method, object[] args)
            {
                lock (Calls) Calls.Add(method.Name);
                if (method.Name == nameof(IDataProvider.GetGeneralAccessTokenByGuid))
                    return (string)args[0] == KnownToken.ToString() ? new GeneralAccessToken { AccessTokenGuid = KnownToken, TokenData = "AB12" } : null;
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        [Fact]
        public void An_access_request_needs_a_known_token_and_its_pincode_before_anything_is_written()
        {
            var data = global::System.Reflection.DispatchProxy.Create<IDataProvider, TokenStore>();
            var services = new ServiceCollection();
            services.AddSingleton<ITaskInterruptionSingleton, TaskInterruptionSingleton>();
            services.AddScoped<ITaskManager, TaskManager>();
            services.AddSingleton(data);
            var taskManager = services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ITaskManager>();
            var security = new SecurityContext(new HttpContextAccessor(), data, null, null, null, null);
            security.Initialize(userId: 1);
            var controller = new AccessItemsController(null, null, taskManager, null, null, null, null, null, data, null, null, null,
                security, null, null, null, null, null, null, null);

            DocRequestAccessForItemData Request(string token, string pincode) => new DocRequestAccessForItemData
            {
                ItemId = 4, LinkedItemType = LinkedItemType.Password, RequestAccessUserId = 8, SelectedUserId = 2,
                AccessStatus = AccessStatus.Pending, ConfirmationRequestToken = token, ConfirmationRequestPincode = pincode,
                UpdatedDate = DateTime.UtcNow,
            };

            // An unknown (expired and deleted) token, then a known one with a wrong pincode.
            Assert.Equal(-5000, controller.RequestAccess(Request(Guid.NewGuid().ToString(), "AB12")).Result);
            Assert.Equal(-5001, controller.RequestAccess(Request(KnownToken.ToString(), "AB13")).Result);

            var calls = ((TokenStore)(object)data).Calls;
            Assert.DoesNotContain(calls, c => c.StartsWith("Add") && c.Contains("Access") || c.StartsWith("GetUserIdBy"));
        }
    }
}
