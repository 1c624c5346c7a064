/*
 * Holds the fields of an authentication request; it has no access modifier, so it is internal to
 * the assembly.
 */
namespace Belnetia.UnityAPI.SDK.Client.Model
{
    class AuthenticateRequest
    {
        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string grant_type { get; set; }

        public string password { get; set; }

        public string[] scope { get; set; }

        public string username { get; set; }

    }
}
