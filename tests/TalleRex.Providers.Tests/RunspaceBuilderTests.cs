using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.Base.Common.Runspace.Actions;
using TalleRex.Providers.Base.Common.Runspace.Actions.Commands;
using TalleRex.Providers.Base.Common.Runspace.Actions.Scripts;
using TalleRex.Providers.Base.ResultObjects;
using Xunit;

namespace TalleRex.Providers.Tests
{
    public class RunspaceBuilderTests
    {
        // The providers derive their own builders the same way (EoRunspaceScript, EoRunspaceCommand).
        private class Script<T> : RunspaceScriptBuilder<T>
        {
            public Script(string command) : base(command) { }
        }

        private class CommandBuilder<T> : RunspaceCommandBuilder<T>
        {
            public CommandBuilder(string command) : base(command) { }
        }

        public class MailboxUpdate
        {
            [TalleRex.Providers.Common.Attributes.PsObjectProperty("DisplayName")]
            public string Name { get; set; }

            [TalleRex.Providers.Base.Common.Attributes.PsObjectProperty]
            public bool HiddenFromAddressListsEnabled { get; set; }

            public string NotAParameter { get; set; }
        }

        private class RecordingExecutor : RunspaceExecutorBase
        {
            public readonly List<object> Ran = new List<object>();

            public override IEnumerable<PSObject> Execute(Command command, ResultObject result = null)
            {
                Ran.Add(command);
                return new PSObject[0];
            }

            public override IEnumerable<PSObject> Execute(string command, ResultObject result = null)
            {
                Ran.Add(command);
                return new PSObject[0];
            }
        }

        [Fact]
        public void ScriptBuilderWritesPowerShellParameters()
        {
            string text = new Script<object>("Set-Mailbox")
                .AddParameter("Identity", "o'brien@contoso.com")
                .AddParameter("Enabled", true)
                .AddParameter("EmailAddresses", "@{add='a@contoso.com'}")
                .AddParameter("ForwardingAddress", null)
                .AddParameter("Quota", 50)
                .AddConfirm()
                .AddConfirm()
                .GetResultCommand();

            Assert.Equal("Set-Mailbox -Identity 'o''brien@contoso.com' -Enabled $True -EmailAddresses @{add='a@contoso.com'} -ForwardingAddress $null -Quota '50' -Confirm:$false", text);
        }

        [Fact]
        public void ParametersFromObjectTakeOnlyMarkedPropertiesUnderTheirPowerShellNames()
        {
            string text = new Script<MailboxUpdate>("Set-Mailbox")
                .AddParametersFromObject(new MailboxUpdate { Name = "Sales", HiddenFromAddressListsEnabled = true, NotAParameter = "x" })
                .GetResultCommand();

            Assert.Contains(" -DisplayName 'Sales'", text);
            Assert.Contains(" -HiddenFromAddressListsEnabled $True", text);
            Assert.DoesNotContain("NotAParameter", text);
        }

        [Fact]
        public void ExecutorRunsCommandBuildersAsCommandsAndScriptBuildersAsText()
        {
            var executor = new RecordingExecutor();

            executor.Execute(new CommandBuilder<object>("Get-Mailbox").AddParameter("Identity", "sales").AddConfirm());
            executor.Execute(new Script<object>("Get-Mailbox").AddParameter("Identity", "sales"));

            var command = Assert.IsType<Command>(executor.Ran[0]);
            Assert.Equal("Get-Mailbox", command.CommandText);
            Assert.Equal(new[] { "Identity", "Confirm" }, new[] { command.Parameters[0].Name, command.Parameters[1].Name });
            Assert.Equal("Get-Mailbox -Identity 'sales'", executor.Ran[1]);
        }
    }
}
