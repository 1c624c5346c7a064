/*
 * Reads and updates Microsoft Graph v1.0 user records with the token held by the base class,
 * blocking on each async call through Result. GetUsers runs a delta query, following next links
 * page by page until a page carries a delta link, and converts each page's Graph users into User
 * objects. It then makes one manager request per collected user to fill ManagerUpn. GetUsersOrigin
 * pages the same way but keeps the raw Graph entities. GetUser and SetUserDateProperty each
 * address a single user by principal name.
 */
using TalleRex.Base.Extensions;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.o365.Api.Entities.GraphRestApi;
using TalleRex.Providers.o365.Api.Http;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace TalleRex.Providers.o365.Api
{

    public class GraphRestApiClientUsers : GraphRestApiClientBase
    {

        public GraphRestApiClientUsers(string applicationDisplayName, string partnerId, string tenantId, string cspApplicationId, string cspApplicationSecret, string partnerAdminRefreshToken) :
           base(applicationDisplayName, partnerId, tenantId, cspApplicationId, cspApplicationSecret, partnerAdminRefreshToken)
        {
        }

        public GraphRestApiClientUsers(string tenantId, string cspApplicationId, string cspApplicationSecret, string tenantAdminRefreshToken) :
           base(tenantId, cspApplicationId, cspApplicationSecret, tenantAdminRefreshToken)
        {
        }



        /// <summary>
        /// With deltaUrl null a full delta query starts; passing a delta link from an earlier
        /// result continues from that link instead. The returned DeltaLink can be passed back in on
        /// the next call.
        /// </summary>
        public MicrosoftOnlineServices.AzureAD.UsersResponse GetUsers(string deltaUrl = null)
        {
            MicrosoftOnlineServices.AzureAD.UsersResponse usersFinalResult = new MicrosoftOnlineServices.AzureAD.UsersResponse();
            var url = deltaUrl ?? @"https://graph.microsoft.com/v1.0/users/delta/?$select=id,userPrincipalName,displayName,givenName,surname,streetAddress,city,state,postalCode,country,jobTitle,department,officeLocation,businessPhones,faxNumber,mobilePhone,accountEnabled";
            do
            {
                var usersResult = Task.Run(async () => await ApiCalls.GetAsync<Entities.GraphRestApi.UsersResponse>(RestToken.Token, url)).Result;
                usersFinalResult.Users.AddRange(Convert(usersResult.Users));
                usersFinalResult.DeltaLink = usersResult.DeltaLink;
                // Only the final page carries a delta link, so that is the sole exit. Earlier
                // pages supply NextLink. For example, if pages one and two have next links and
                // page three has a delta link, the loop runs three times.
                if (!usersFinalResult.DeltaLink.IsNullOrEmpty()) break;
                url = usersResult.NextLink;
            } while (true);

            // Get User Managers
            foreach (var user in usersFinalResult.Users)
            {
                // One extra request per user, so 500 users cost 500 manager calls after paging
                // ends. A null result leaves ManagerUpn null.
                var managerResult = GetUserManager(user.Id);
                user.ManagerUpn = managerResult?.UserPrincipalName;
            }

            return usersFinalResult;

        }

        private Entities.GraphRestApi.GraphUser GetUserManager(string userId)
        {
            var url = @"https://graph.microsoft.com/v1.0/users/" + userId + "/manager/";
            return Task.Run(async () => await ApiCalls.GetAsync<GraphUser>(RestToken.Token, url)).Result;
        }



        /// <summary>
        /// Removed becomes true whenever the source's Removed value is non-null, whatever it
        /// contains. The other fields are copied across one to one.
        /// </summary>
        public static User Convert(GraphUser user)
        {
            return new User
            {
                Id = user.Id,
                City = user.City,
                Country = user.Country,
                Department = user.Department,
                State = user.State,
                Surname = user.Surname,
                BusinessPhones = user.BusinessPhones,
                DisplayName = user.DisplayName,
                FaxNumber = user.FaxNumber,
                GivenName = user.GivenName,
                JobTitle = user.JobTitle,
                MobilePhone = user.MobilePhone,
                OfficeLocation = user.OfficeLocation,
                PostalCode = user.PostalCode,
                StreetAddress = user.StreetAddress,
                UserPrincipalName = user.UserPrincipalName,
                Removed = user.Removed != null,
                AccountEnabled = user.AccountEnabled,
                BirthDate = user.BirthDate,
                HireDate = user.HireDate
            };
        }


        private static IEnumerable<User> Convert(IEnumerable<GraphUser> users)
        {
            // Select is lazy, but AddRange in the paging loops enumerates it at once.
            return users.Select(Convert);
        }


        /// <summary>
        /// Unlike GetUsers, its select list omits accountEnabled, the results are not converted and
        /// no manager lookups are made.
        /// </summary>
        public Entities.GraphRestApi.UsersResponse GetUsersOrigin(string deltaUrl = null)
        {
            Entities.GraphRestApi.UsersResponse usersFinalResult = new Entities.GraphRestApi.UsersResponse();
            var url = deltaUrl ?? @"https://graph.microsoft.com/v1.0/users/delta/?$select=id,userPrincipalName,displayName,givenName,surname,streetAddress,city,state,postalCode,country,jobTitle,department,officeLocation,businessPhones,faxNumber,mobilePhone";
            do
            {
                var usersResult = Task.Run(async () => await ApiCalls.GetAsync<Entities.GraphRestApi.UsersResponse>(RestToken.Token, url)).Result;
                usersFinalResult.Users.AddRange(usersResult.Users);
                usersFinalResult.DeltaLink = usersResult.DeltaLink;
                if (!usersFinalResult.DeltaLink.IsNullOrEmpty()) break;
                url = usersResult.NextLink;
            } while (true);

            return usersFinalResult;

        }


        public User GetUser(string userPrincipalName)
        {
            // This select list adds birthDay and hireDate, which neither delta query requests, so
            // only users fetched here get Convert's BirthDate and HireDate from those requested
            // fields.
            var url = @"https://graph.microsoft.com/v1.0/users/" + userPrincipalName + "/?$select=id,userPrincipalName,displayName,givenName,surname,streetAddress,city,state,postalCode,country,jobTitle,department,officeLocation,businessPhones,faxNumber,mobilePhone,birthDay,hireDate";
            var apiCalls = new RestApiCalls(RestToken.Token);
            var result = apiCalls.GetAsync<GraphUser>(url).Result;
            return Convert(result);
        }


        public void SetUserDateProperty(string userPrincipalName, string propertyName, DateTime value)
        {
            var url = @"https://graph.microsoft.com/v1.0/users/" + userPrincipalName;
            var jObj = new JObject();
            // Only the date part is sent; any time of day in value is dropped by the yyyy-MM-dd
            // format. propertyName becomes the JSON key exactly as passed.
            jObj[propertyName] = value.ToString("yyyy-MM-dd");

            var apiCalls = new RestApiCalls(RestToken.Token);
            var result=apiCalls.PatchAsync<JObject>(url, jObj).Result;
        }

    }


}
