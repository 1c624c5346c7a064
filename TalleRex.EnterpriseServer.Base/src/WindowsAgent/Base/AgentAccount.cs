/*
 * Credentials and registration details of an agent, with two derived flags that classify how it
 * signs in.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class AgentAccount
    {
        public string Login { get; set; }

        public string Password { get; set; }

        public Guid DeviceGuid { get; set; }

        public string ApiKey { get; set; }

        /// <summary>
        /// True only with no login and no password but a non-empty ApiKey and a non-empty
        /// DeviceGuid.
        /// </summary>
        public bool IsServiceLevel => string.IsNullOrEmpty(Login)
                                   && string.IsNullOrEmpty(Password)
                                   && !string.IsNullOrEmpty(ApiKey)
                                   && DeviceGuid != Guid.Empty;

        /// <summary>
        /// Needs a non-null Login without "@" and a non-empty Password. An empty Login counts.
        /// Because IsServiceLevel needs an empty Password, the two flags are never both true.
        /// </summary>
        public bool IsUserlessRegistration => Login != null
                                              && !Login.Contains("@")
                                              && !string.IsNullOrEmpty(Password);

        public DeviceType? DeviceType { get; set; }

        /// <summary>
        /// An unset DeviceType falls back to the enum's default, the member with value 0.
        /// </summary>
        public DeviceType DeviceTypeOrDefault => DeviceType.GetValueOrDefault();

        public string Arg { get; set; }

        public int OrgItemId { get; set; }
    }
}
