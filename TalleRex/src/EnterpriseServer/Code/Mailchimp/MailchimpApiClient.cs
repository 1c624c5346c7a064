/*
 * Calls the Mailchimp v3 REST API synchronously for list members, their tags and merge fields. The
 * constructor derives the Basic auth header and the data-center host prefix from the API key. Each
 * request then blocks on a RestApiCalls task inside CallMailchimpAction, which turns REST failures
 * into MailChimpApiException so callers can read the parsed error. Members are addressed by the
 * MD5 hex of their lower-cased email. AddOrUpdateMember upserts with PUT and then reconciles tags
 * through UpdateTags, and list reads walk the API's pages through GetPagedData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TalleRex.EnterpriseServer.Code.Common;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    public class MailchimpApiClient
    {
        private readonly string _authHeaderValue;
        private readonly string _apiPrefix;

        private const string ApiMailchimpCom = "api.mailchimp.com/3.0";

        public MailchimpApiClient(string apiKey)
        {
            // Basic auth with a fixed user name and the API key as the password.
            _authHeaderValue = "Basic " + Base64Encode("username:" + apiKey);
            // The text after the first '-' is the data center: a key ending in "-us6" gives host
            // us6.api.mailchimp.com. A key with no '-' throws IndexOutOfRangeException.
            _apiPrefix = apiKey.Split('-')[1];
        }

        private string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        private string CreateMD5(string input)
        {
            // use input string to calculate MD5 hash
            using (var md5 = MD5.Create())
            {
                // ASCII encoding turns any non-ASCII character into '?' before hashing.
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // convert the byte array to hexadecimal string
                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // Two upper-case hex digits per byte give a 32-character string.
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        public JObject AddOrUpdateMember(string emailAddress, SubscriberStatus status, JObject mergeFields, string[] tags, string listId)
        {
            JObject member = null;
            // Tags are boxed to object[] because the JArray constructor takes params object. A
            // null tags array throws here, before any request.
            var otags = tags.Select(t => (object)t).ToArray();
            JArray tagsArray = new JArray(otags);
            CallMailchimpAction(() =>
            {
                JObject data = new JObject
                {
                    ["email_address"] = emailAddress,
                    ["status"] = status.ToString().ToLower(),
                    ["merge_fields"] = mergeFields,
                    ["tags"] = tagsArray
                };

                // PUT to the hash-addressed member creates it or updates it, which is what lets
                // one call serve both cases.
                string md5 = CreateMD5(emailAddress.ToLower());
                member = RestApiCalls.PutAsync(_authHeaderValue, "https://" + _apiPrefix + ".api.mailchimp.com/3.0/lists/" + listId + "/members/" + md5, data.ToString()).Result;
                // UpdateTags compares the tags in the PUT response with the requested ones.
                UpdateTags(otags, member, listId);
            });
            return member;
        }

        /// <summary>
        /// Sends one tags request holding only the differences. With current tags a, b and
        /// requested b, c, it marks a inactive and c active and leaves b alone. Names compare
        /// case-sensitively, and when nothing differs no request is made.
        /// </summary>
        private void UpdateTags(object[] newTags, JObject member, string listId)
        {
            JArray arr = new JArray();
            JArray value = member.Value<JArray>("tags");
            foreach (JToken t in value) //remove
            {
                var tagName = t.Value<string>("name");
                if (newTags.All(t1 => !t1.ToString().Equals(tagName)))
                {
                    arr.Add(new JObject
                    {
                        ["name"] = tagName,
                        ["status"] = "inactive"
                    });
                }
            }

            foreach (var tag in newTags) //add
            {
                var tagName = tag.ToString();
                if (value.All(t => !t.Value<string>("name").Equals(tagName)))
                {
                    arr.Add(new JObject
                    {
                        ["name"] = tagName,
                        ["status"] = "active"
                    });
                }
            }

            if (arr.Count > 0)
            {
                // The returned member object is rewritten to list only the requested tag names, so
                // callers see the result without a second read.
                member["tags"] = new JArray(newTags.Select(t => new JObject { ["name"] = t.ToString() }));
                JObject dataToPut = new JObject
                {
                    ["tags"] = arr
                };
                RestApiCalls.PostAsync(_authHeaderValue, "https://" + _apiPrefix + ".api.mailchimp.com/3.0/lists/" + listId + "/members/" + member.Value<string>("id") + "/tags", dataToPut.ToString()).Wait();
            }
        }

        public List<JObject> GetMembers(string listId)
        {
            var url = "https://" + _apiPrefix + ".api.mailchimp.com/3.0/lists/" + listId + "/members?fields=members.id,members.email_address,members.status,members.merge_fields,members.tags";
            return GetPagedData(url, "members");
        }

        public JObject GetMember(string emailAddress, string listId)
        {
            var encEmail = CreateMD5(emailAddress?.ToLower());
            var url = "https://" + _apiPrefix + ".api.mailchimp.com/3.0/lists/" + listId + "/members/" + encEmail + "?fields=id,email_address,status,merge_fields,tags";

            JObject result = null;

            try
            {
                CallMailchimpAction(() =>
                {
                    result = RestApiCalls.GetAsync(_authHeaderValue, url).Result;
                });
            }catch (MailChimpApiException e)
            {
                // A 404 means the email is not on the list and is reported as null; every other
                // API error propagates.
                if (e.ErrorResponse.Status == 404) return null;
                throw;
            }
            
            return result;
        }

        public void DeleteMember(string emailAddress, string listId)
        {
            var encEmail = CreateMD5(emailAddress?.ToLower());
            var url = "https://" + _apiPrefix + ".api.mailchimp.com/3.0/lists/" + listId + "/members/" + encEmail;
            CallMailchimpAction(() => {
                RestApiCalls.DeleteAsync(_authHeaderValue, url).Wait();
            });
        }

        public List<JObject> GetMergeFields(string listId)
        {
            var url = "https://" + _apiPrefix + ".api.mailchimp.com/3.0/lists/" + listId + "/merge-fields?fields=merge_fields.tag,merge_fields.name,merge_fields.type,merge_fields.merge_id";
            return GetPagedData(url, "merge_fields");
        }

        private List<JObject> GetPagedData(string url, string valueName)
        {
            List<JObject> resultData = new List<JObject>();
            CallMailchimpAction(() =>
            {
                int offset = 0;
                const int count = 10; //For some reason, mailchimp api does not return any records if set param count to some big value!!?!?!?
                while (true) //Api always returns 10 records
                {
                    // The URLs passed in already carry a query string, so the paging parameters
                    // are appended with '&'.
                    var dataArray = RestApiCalls.GetAsync(_authHeaderValue, url + $"&offset={offset}&count={count}").Result.Value<JArray>(valueName); //Number of records always is 10 except last page
                    var data = dataArray.Select(f => f.ToObject<JObject>()).ToList();
                    // An empty page ends the loop: 23 records take requests at offsets 0, 10, 20
                    // and 30, and the last one returns nothing.
                    if (data.Count <= 0) break;
                    resultData.AddRange(data);
                    offset += count;
                }
            });
            return resultData;
        }

        /// <summary>
        /// REST errors thrown directly become MailChimpApiException. So do REST errors wrapped one
        /// level deep as the inner exception, as .Result and .Wait wrap task failures in
        /// AggregateException. Anything else is rethrown unchanged.
        /// </summary>
        private void CallMailchimpAction(Action action)
        {
            try
            {
                action?.Invoke();
            }catch(RestApiCallsException e)
            {
                throw new MailChimpApiException(e);
            }catch(Exception e)
            {
                if (e.InnerException is RestApiCallsException restApiCallsException)
                {
                    throw new MailChimpApiException(restApiCallsException);
                }
                throw;
            }
        }

        public JObject AddMergeField(string tag, string name, MergeFieldType type, string listId)
        {
            JObject result = null;

            CallMailchimpAction(() =>
            {
                JObject data = new JObject
                {
                    ["tag"] = tag,
                    ["name"] = name,
                    ["type"] = type.ToString().ToLower()
                };

                result = RestApiCalls.PostAsync(_authHeaderValue, "https://" + _apiPrefix + ".api.mailchimp.com/3.0/lists/" + listId + "/merge-fields", data.ToString()).Result;
            });
            return result;
        }

        public void DeleteMergeField(int id, string listId)
        {
            CallMailchimpAction(() => {
                // Uses the same host as the other calls, built from the shared constant.
                RestApiCalls.DeleteAsync(_authHeaderValue, $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/merge-fields/{id}").Wait();
            });
        }
    }
}
