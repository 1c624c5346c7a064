using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Connectors.Base;
using TalleRex.Connectors.Base.Models;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Connectors;
using TalleRex.EnterpriseServer.Code.System;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class ConnectorsTests
    {
        // The settings form: a Callback setting's path-only default is shown as the absolute address the
        // vendor's admin console calls back, under the portal's configured public URL.
        [Fact]
        public void CallbackSettingsAreShownUnderThePortalAddress()
        {
            var settings = Controller("https://portal.example.com/ ").GetSettingDescriptors("webhooks");

            Assert.Equal("https://portal.example.com/api/connectors/webhooks/callback", settings.Single(s => s.Key == "callback").DefaultValue);
            Assert.Equal("US", settings.Single(s => s.Key == "region").DefaultValue);
        }

        // With no portal URL configured there is no reachable address, so the callback is shown blank.
        [Fact]
        public void CallbackSettingsAreBlankWithoutAPortalAddress()
        {
            var settings = Controller(null).GetSettingDescriptors("webhooks");

            Assert.Equal(string.Empty, settings.Single(s => s.Key == "callback").DefaultValue);
        }

        private static ConnectorsController Controller(string portalUrl)
        {
            var accountSettings = new SystemSettings { SettingsArray = new string[0][] };
            if (portalUrl != null)
                accountSettings["PortalUrl"] = portalUrl;

            ISystemController system = SystemSettingsOnly.Create(name => name == "AccountSettings" ? accountSettings : null);
            var registry = new ConnectorRegistry(new ISaaSConnector[] { new WebhookConnector() });

            return new ConnectorsController(null, null, registry, null, null, null, null, null,
                new Defer<ISystemController>(() => system), null);
        }

        // An ISystemController that answers GetSystemSettings only.
        public class SystemSettingsOnly : DispatchProxy
        {
            private Func<string, SystemSettings> _settings;

            public static ISystemController Create(Func<string, SystemSettings> settings)
            {
                ISystemController proxy = Create<ISystemController, SystemSettingsOnly>();
                ((SystemSettingsOnly)(object)proxy)._settings = settings;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == nameof(ISystemController.GetSystemSettings)
                    ? _settings((string)args[0])
                    : throw new NotSupportedException(targetMethod.Name);
        }

        // A connector with one callback setting and one plain setting.
        private class WebhookConnector : StandInSaaSConnector, ISaaSConnector
        {
            public WebhookConnector() : base("webhooks", "Webhooks")
            {
            }

            public new IReadOnlyList<ConnectorSettingDescriptor> SettingDescriptors { get; } = new[]
            {
                new ConnectorSettingDescriptor { Key = "callback", Label = "Callback", Kind = ConnectorSettingKind.Callback, DefaultValue = "/api/connectors/webhooks/callback" },
                new ConnectorSettingDescriptor { Key = "region", Label = "Region", Kind = ConnectorSettingKind.Text, DefaultValue = "US" }
            };
        }
    }
}
