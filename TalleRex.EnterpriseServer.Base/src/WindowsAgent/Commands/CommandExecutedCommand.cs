/*
 * Bundles login, password, device guid and API key with the integer CommandId they accompany;
 * nothing here validates or requires any of them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class CommandExecutedCommand
    {

        public string Login { get; set; }
        public string Password { get; set; }
        public Guid DeviceGuid { get; set; }
        public string ApiKey { get; set; }
        public int CommandId { get; set; }
    }
}
