/*
 * JSON body for the communications service register call, which writes the credentials as
 * "userName" and "password".
 */
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Authenticators.Entities
{
    public class CommunicationRegisterRequest
    {
        public CommunicationRegisterRequest(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
