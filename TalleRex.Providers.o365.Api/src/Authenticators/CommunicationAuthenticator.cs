/*
 * Registers with the tenant communications service using a user name and password, and caches the
 * registration cookie the service returns so that later calls reuse it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.Providers.o365.Api.Authenticators.Entities;
using TalleRex.Providers.o365.Api.Http;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;

namespace TalleRex.Providers.o365.Api.Authenticators
{
    public class CommunicationAuthenticator
    {   private readonly string _userName;
        private readonly string _password;
        private string _cookie;
        protected readonly RestRequestManager RequestManager; 

        public CommunicationAuthenticator(string serviceUri, string userName, string password)
        {
            // Checked before new Uri, so that an empty setting produces a hint about the settings
            // page instead of a URI parsing error.
            if (string.IsNullOrEmpty(serviceUri))
            {
                throw new Exception("Please specify Admin Api Uri on Server Settings Page or just click Update there.");
            }
            _userName = userName;
            _password = password;
            RequestManager = new CommunicationRequestManager(new Uri(serviceUri));
        }

        public string GetRegistrationCookie()
        {
            // Only a non-null cookie counts as cached, so if the service returned a null cookie
            // the next call registers again.
            if (_cookie != null)
            {
                return _cookie;
            }
            var requestData = new CommunicationRegisterRequest(_userName, _password);
            // Posts the credentials as JSON with no extra headers and blocks until the reply
            // arrives.
            var response = Task.Run(async () => await RequestManager.Post<RegistrationInfo>("shdtenantcommunications.svc/Register", (HeaderParameters)null, "application/json", requestData)).Result;
            _cookie = response.RegistrationCookie;
            return _cookie;
        }
    }  
}
