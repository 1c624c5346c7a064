/*
 * Calls the Mailchimp API to read, upsert and delete list members and list merge fields. The
 * constructor derives a Basic auth header and a host prefix from the API key, and every URL is
 * built from that prefix. Each request goes through the RestApiCalls helpers and blocks until the
 * call completes. Members are addressed by the MD5 hash of their lowercased email. Each public
 * operation runs inside CallMailchimpAction, so REST failures surface as MailChimpApiException,
 * and list reads go through GetPagedData to collect every page.
 */
using TalleRex.EnterpriseServer.Code.Common;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    public class MailchimpApiClient
    {
        private const string ApiMailchimpCom = "api.mailchimp.com/3.0";
        private readonly string _apiPrefix;
        private readonly string _authHeaderValue;

        public MailchimpApiClient(string apiKey)
        {
            ArgumentNullException.ThrowIfNull(apiKey, nameof(apiKey));

            // The key is sent as the Basic auth password under a fixed user name, encoded as UTF-8
            // and then Base64.
            _authHeaderValue = "Basic " + Base64Encode("username:" + apiKey);
            // The prefix is the text after the first hyphen, so a key ending in -us6 yields us6. A
            // key with no hyphen throws IndexOutOfRangeException here.
            _apiPrefix = apiKey.Split('-')[1];
        }

        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Returns 32 uppercase hex characters of the MD5 hash. Callers pass the lowercased email,
        /// so casing variants of one address map to the same hash. Non-ASCII characters are encoded
        /// as '?' before hashing.
        /// </summary>
        private static string CreateMd5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2", CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Upserts the member with a PUT to its hash URL, then passes the returned member JSON to
        /// UpdateTags. Null tags count as an empty list, so every existing tag is deactivated. The
        /// returned JSON reflects any tag change.
        /// </summary>
        public JObject AddOrUpdateMember(string emailAddress, SubscriberStatus status, JObject mergeFields, string[] tags, string listId)
        {
            JObject member = null;
            object[] oTags = tags?.Select(t => (object)t).ToArray() ?? [];
            var tagsArray = new JArray(oTags);
            CallMailchimpAction(() =>
            {
                var requestBody = new JObject
                {
                    ["email_address"] = emailAddress,
                    ["status"] = status.ToString().ToLowerInvariant(),
                    ["merge_fields"] = mergeFields,
                    ["tags"] = tagsArray
                };

                string subscriberHash = CreateMd5(emailAddress.ToLowerInvariant());
                member = Task.Run(() => RestApiCalls.PutAsync(_authHeaderValue, $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/members/{subscriberHash}", requestBody.ToString())).Result;
                UpdateTags(oTags, member, listId);
            });

            return member;
        }

        /// <summary>
        /// Builds one tag request. Existing tags missing from newTags become inactive, new tags not
        /// yet present become active, and tags on both sides are left alone; matching ignores case.
        /// Example: existing [A, B] with new [b, C] gives A inactive and C active.
        /// </summary>
        private void UpdateTags(object[] newTags, JObject member, string listId)
        {
            var tagRequest = new JArray();

            JArray existingTags = member.Value<JArray>("tags");
            foreach (var tag in existingTags)
            {
                var tagName = tag.Value<string>("name");
                if (Array.TrueForAll(newTags, t => !t.ToString().Equals(tagName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    tagRequest.Add(new JObject
                    {
                        ["name"] = tagName,
                        ["status"] = "inactive"
                    });
                }
            }

            foreach (object newTag in newTags)
            {
                var newTagName = newTag.ToString();
                if (existingTags.All(t => !t.Value<string>("name").Equals(newTagName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    tagRequest.Add(new JObject
                    {
                        ["name"] = newTagName,
                        ["status"] = "active"
                    });
                }
            }

            // Nothing is sent when the existing and requested tag sets already match.
            if (tagRequest.Count > 0)
            {
                // The returned member then lists exactly the requested names, without any other
                // tag fields.
                member["tags"] = new JArray(newTags.Select(t => new JObject { ["name"] = t.ToString() }));
                var request = new JObject
                {
                    ["tags"] = tagRequest
                };

                // The tags endpoint is addressed by the member id from the PUT response, not by
                // the email hash.
                Task.Run(() => RestApiCalls.PostAsync(_authHeaderValue, $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/members/{member.Value<string>("id")}/tags", request.ToString())).Wait();
            }
        }

        public List<JObject> GetMembers(string listId)
        {
            // The query string already starts with '?', which GetPagedData needs because it
            // appends its paging parameters with '&'.
            string serviceAddress = $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/members"
                            + "?fields=members.id,members.email_address,members.status,members.merge_fields,members.tags";

            return GetPagedData(serviceAddress, "members");
        }

        public JObject GetMember(string emailAddress, string listId)
        {
            ArgumentNullException.ThrowIfNull(emailAddress, nameof(emailAddress));

            string subscriberHash = CreateMd5(emailAddress.ToLowerInvariant());

            string serviceAddress = $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/members/{subscriberHash}" + "?fields=id,email_address,status,merge_fields,tags";

            JObject member = null;
            try
            {
                CallMailchimpAction(() => member = Task.Run(() => RestApiCalls.GetAsync(_authHeaderValue, serviceAddress)).Result);
            }
            catch (MailChimpApiException e)
            {
                // A 404 means there is no such member, and null is returned because member was
                // never assigned. Any other API error propagates.
                if (e.ErrorResponse.Status == 404)
                {
                    return member;
                }

                throw;
            }

            return member;
        }

        public void DeleteMember(string emailAddress, string listId)
        {
            ArgumentNullException.ThrowIfNull(emailAddress, nameof(emailAddress));

            string hash = CreateMd5(emailAddress.ToLowerInvariant());
            string serviceAddress = $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/members/{hash}";
            CallMailchimpAction(() => Task.Run(() => RestApiCalls.DeleteAsync(_authHeaderValue, serviceAddress)).Wait());
        }

        public List<JObject> GetMergeFields(string listId)
        {
            string serviceAddress = $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/merge-fields"
                            + "?fields=merge_fields.tag,merge_fields.name,merge_fields.type,merge_fields.merge_id";

            return GetPagedData(serviceAddress, "merge_fields");
        }

        /// <summary>
        /// Requests pages of 10, raising offset until a page comes back empty. For example, 25
        /// members take offsets 0, 10, 20 and 30, and the last page is empty. If any page fails,
        /// the exception propagates and the pages already collected are discarded.
        /// </summary>
        private List<JObject> GetPagedData(string address, string valueName)
        {
            var resultData = new List<JObject>();

            CallMailchimpAction(() =>
            {
                int offset = 0;
                int defaultCount = 10;
                bool end = false;
                do
                {
                    string addressPaged = address + $"&offset={offset}&count={defaultCount}";
                    // Each element is converted with ToObject<JObject>, so every page must hold
                    // JSON objects under valueName.
                    var data = Task.Run(() => RestApiCalls.GetAsync(_authHeaderValue, addressPaged)).Result.Value<JArray>(valueName)
                                .Select(f => f.ToObject<JObject>()).ToList();
                    if (data.Count > 0)
                    {
                        resultData.AddRange(data);
                        offset += defaultCount;
                    }
                    else
                    {
                        end = true;
                    }
                } while (!end);
            });

            return resultData;
        }

        /// <summary>
        /// A direct RestApiCallsException becomes MailChimpApiException. So does one carried as
        /// InnerException, which is the form blocking on .Result or .Wait() produces through
        /// AggregateException. Any other exception is rethrown unchanged, and a null action does
        /// nothing.
        /// </summary>
        private static void CallMailchimpAction(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (RestApiCallsException e)
            {
                throw new MailChimpApiException(e);
            }
            catch (Exception exception)
            {
                if (exception.InnerException is RestApiCallsException e)
                {
                    throw new MailChimpApiException(e);
                }

                throw;
            }
        }

        /// <summary>
        /// The type is sent as the lowercased enum name, as with the member status. The method
        /// returns the created field's JSON.
        /// </summary>
        public JObject AddMergeField(string tag, string name, MergeFieldType type, string listId)
        {
            JObject mergeField = null;
            CallMailchimpAction(() =>
            {
                var requestBody = new JObject
                {
                    ["tag"] = tag,
                    ["name"] = name,
                    ["type"] = type.ToString().ToLowerInvariant()
                };

                mergeField = Task.Run(() => RestApiCalls.PostAsync(_authHeaderValue, $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/merge-fields", requestBody.ToString())).Result;
            });

            return mergeField;
        }

        public void DeleteMergeField(int id, string listId)
        {
            // The numeric id goes directly into the URL path; GetMergeFields includes merge_id
            // among the fields it requests.
            CallMailchimpAction(() => Task.Run(() => RestApiCalls.DeleteAsync(_authHeaderValue, $"https://{_apiPrefix}.{ApiMailchimpCom}/lists/{listId}/merge-fields/{id}")).Wait());
        }
    }
}
