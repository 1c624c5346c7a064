/*
 * Holds the credentials an agent presents; the computed properties classify them and are not data
 * members.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent
{
	[DataContract]
	[AutoDataContract]
	public class AgentAccount
	{
		[DataMember]
		public string Login { get; set; }

		[DataMember]
		public string Password { get; set; }

        [DataMember]
        public Guid DeviceGuid { get; set; }

        [DataMember]
        public string ApiKey { get; set; }

        /// <summary>
        /// True only when there is no login and no password, but there is an API key and a
        /// non-empty device GUID.
        /// </summary>
        public bool IsServiceLevel
        {
            get { return string.IsNullOrEmpty(Login) && string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ApiKey) && DeviceGuid != Guid.Empty; }
        }

        public bool IsUserlessRegistration
        {
            get { return Login != null && !Login.Contains("@") && !string.IsNullOrEmpty(Password); }
        }

        [DataMember]
        public DeviceType? DeviceType { get; set; }
        
        /// <summary>
        /// A null DeviceType gives the enum's zero value.
        /// </summary>
        public DeviceType DeviceTypeOrDefault { get { return this.DeviceType.GetValueOrDefault(); } }
    }
}
