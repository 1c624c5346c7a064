/*
 * Turns a user, its organization and its customer into a JObject keyed by the tags in
 * CynedexFields, with the address nested as its own object, and turns account flags into tag names
 * taken from TagTypes. CompareMergeFields and CompareTags decide whether two such results differ.
 * They need only the shared dictionary and make no remote calls. SyncMergeFields is the only path
 * that uses the API client: it reads the list's fields, deletes a fixed set of retired tags, reads
 * again, then adds every dictionary entry whose tag is still absent. Because the builder and the
 * comparer both walk the same CynedexFields entries, a new entry is built and compared with no
 * further change.
 */
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;
using System.Linq;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.Providers.Base.Common;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    /// <summary>
    /// Builds and compares the per-user merge fields and tags pushed to a mailing list, and keeps
    /// the list's field definitions matching CynedexFields.
    /// </summary>
    public class MergeFieldsManager
    {
        #region Global Definitions

        /// <summary>
        /// Used only by SyncMergeFields and RemoveObsoleteFields.
        /// </summary>
        private readonly MailchimpApiClient _mailchimpApiClient;

        #endregion

        public MergeFieldsManager(MailchimpApiClient apiClient)
        {
            _mailchimpApiClient = apiClient;
        }


        #region Public methods

        /// <summary>
        /// Every tag in CynedexFields gets a value, so the result can be compared field by field
        /// with CompareMergeFields. Null user values become "" so that a missing value compares
        /// equal to an empty one.
        /// </summary>
        public JObject GetUserMergeFields(OrganizationUserExtra user, ServiceProviderItem organization, UserInfo customer)
        {
            // All three arguments are checked before any field is read. organization and customer
            // are required even though each supplies just one value (ORGNAME and CUSTNAME).
            ArgumentNullException.ThrowIfNull(user, nameof(user));
            ArgumentNullException.ThrowIfNull(customer, nameof(customer));
            ArgumentNullException.ThrowIfNull(organization, nameof(organization));

            // A null address becomes "-". A whitespace-only address trims to "", and the check
            // below also turns that into "-".
            var addr = user.Address?.Trim() ?? "-";
            if (addr.Trim().IsNullOrEmpty())
            {
                addr = "-";
            }

            // Unlike address, a non-blank zip is not trimmed, so " 123 " is kept as is. A blank or
            // null zip becomes "00000".
            var zip = user.Zip ?? "";
            if (zip.Trim().IsNullOrEmpty())
            {
                zip = "00000";
            }

            // Gets no placeholder, unlike the address parts: null becomes "".
            var exEmail = user.ExternalEmail ?? "";

            // City and state follow the zip rule with "-" as placeholder. So the address parts
            // other than addr2 and country are never empty.
            var city = user.City ?? "";
            if (city.Trim().IsNullOrEmpty())
            {
                city = "-";
            }

            var state = user.State ?? "";
            if (state.Trim().IsNullOrEmpty())
            {
                state = "-";
            }
            
            var ret = new JObject();
            // Each tag is read through the enum key, so renaming a Tag in CynedexFields renames
            // the JSON property here and in the comparison at once.
            var fName = CynedexFields[MergeFieldTypes.DisplayName].Tag;
            ret[fName] = user.DisplayName ?? "";

            var fName2 = CynedexFields[MergeFieldTypes.AlternateEmailAddress].Tag;
            ret[fName2] = user.AlternateEmailAddress ?? "";

            var fName3 = CynedexFields[MergeFieldTypes.FirstName].Tag;
            ret[fName3] = user.FirstName ?? "";

            var fName4 = CynedexFields[MergeFieldTypes.MiddleInitial].Tag;
            ret[fName4] = user.Initials ?? "";

            var fName5 = CynedexFields[MergeFieldTypes.LastName].Tag;
            ret[fName5] = user.LastName ?? "";

            var fName6 = CynedexFields[MergeFieldTypes.ExternalEmailAddress].Tag;
            ret[fName6] = exEmail;

            var fName7 = CynedexFields[MergeFieldTypes.Notes].Tag;
            // The only text field trimmed here, so " note " is stored as "note". The comparison is
            // exact, so values to compare against must be trimmed the same way.
            ret[fName7] = user.Notes?.Trim() ?? "";

            var fName8 = CynedexFields[MergeFieldTypes.OrganizationLocation].Tag;
            ret[fName8] = user.OrganizationLocationName ?? "";

            var fName9 = CynedexFields[MergeFieldTypes.Address].Tag;
            // Carries the six keys that CompareAddresses reads. addr2 is always "", and country is
            // "" only when Country is null.
            ret[fName9] = new JObject()
            {
                ["addr1"] = addr,
                ["addr2"] = "",
                ["city"] = city,
                ["zip"] = zip,
                ["state"] = state,
                ["country"] = user.Country ?? ""
            };

            var fName10 = CynedexFields[MergeFieldTypes.PhoneNumber].Tag;
            ret[fName10] = user.BusinessPhone ?? "";

            var fName11 = CynedexFields[MergeFieldTypes.MobilePhone].Tag;
            ret[fName11] = user.MobilePhone ?? "";

            var fName12 = CynedexFields[MergeFieldTypes.Fax].Tag;
            ret[fName12] = user.Fax ?? "";

            var fName13 = CynedexFields[MergeFieldTypes.ServiceLevel].Tag;
            ret[fName13] = user.ServiceLevelName ?? "";

            var fName14 = CynedexFields[MergeFieldTypes.JobTitle].Tag;
            ret[fName14] = user.JobTitle ?? "";

            var fName15 = CynedexFields[MergeFieldTypes.Company].Tag;
            ret[fName15] = user.Company ?? "";

            var fName16 = CynedexFields[MergeFieldTypes.Department].Tag;
            ret[fName16] = user.Department ?? "";

            var fName17 = CynedexFields[MergeFieldTypes.Office].Tag;
            ret[fName17] = user.Office ?? "";

            var fName18 = CynedexFields[MergeFieldTypes.Manager].Tag;
            // A null Manager gives "" rather than throwing.
            ret[fName18] = user.Manager?.DisplayName ?? "";

            var fName19 = CynedexFields[MergeFieldTypes.HomePhone].Tag;
            ret[fName19] = user.HomePhone ?? "";

            var fName20 = CynedexFields[MergeFieldTypes.WebPage].Tag;
            ret[fName20] = user.WebPage ?? "";

            var fName21 = CynedexFields[MergeFieldTypes.OrgName].Tag;
            ret[fName21] = organization.Name ?? "";

            var fName22 = CynedexFields[MergeFieldTypes.CustomerName].Tag;
            ret[fName22] = customer.CompanyName ?? "";

            return ret;
        }

        /// <summary>
        /// Tag strings are TagTypes member names produced by ToString, such as "Vip" and
        /// "MailService". The result is empty when no flag is set.
        /// </summary>
        public string[] GetUserTags(OrganizationUser user, O365ResourceGroups[] o365ResourceGroups)
        {
            ArgumentNullException.ThrowIfNull(user, nameof(user));

            var ret = new List<string>();
            if (user.IsVIP)
            {
                ret.Add(TagTypes.Vip.ToString());
            }
            // Only these two account types count as mail service. Any other AccountType adds
            // nothing.
            if (user.AccountType is ExchangeAccountType.User or ExchangeAccountType.OnlineMailbox)
            {
                ret.Add(TagTypes.MailService.ToString());
            }
            if (user.IsRDSUser)
            {
                ret.Add(TagTypes.RdsService.ToString());
            }
            if (user.IsO365Account)
            {
                ret.Add(TagTypes.Office365Service.ToString());
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Returns false when either side is null, so two nulls are unequal. Every non-address
        /// entry is then compared as an exact, case-sensitive string. "a" against "a " returns
        /// false at once, while a tag missing from both sides reads as null on each and passes.
        /// </summary>
        public bool CompareMergeFields(JObject fields1, JObject fields2)
        {
            if (fields1 == null || fields2 == null)
            {
                return false;
            }
            var comp = true;
            foreach (var tag in CynedexFields.Keys)
            {
                // Skips whichever entries have the Address type. Only the entry stored under
                // MergeFieldTypes.Address is compared below.
                if (CynedexFields[tag].Type != MergeFieldType.Address)
                {
                    comp &= fields1.Value<string>(CynedexFields[tag].Tag) == fields2.Value<string>(CynedexFields[tag].Tag);
                    if (!comp) return false;
                }
            }

            // Reaching this line means every text field matched, so the address alone decides the
            // result.
            comp = CompareAddresses(fields1.Value<JObject>(CynedexFields[MergeFieldTypes.Address].Tag), fields2.Value<JObject>(CynedexFields[MergeFieldTypes.Address].Tag));

            return comp;
        }

        /// <summary>
        /// Checks the six keys with exact string equality. Keys present in only one object are
        /// ignored.
        /// </summary>
        private bool CompareAddresses(JObject address1, JObject address2)
        {
            return address1.Value<string>("addr1") == address2.Value<string>("addr1") &&
                   address1.Value<string>("addr2") == address2.Value<string>("addr2") &&
                   address1.Value<string>("city") == address2.Value<string>("city") &&
                   address1.Value<string>("zip") == address2.Value<string>("zip") &&
                   address1.Value<string>("state") == address2.Value<string>("state") &&
                   address1.Value<string>("country") == address2.Value<string>("country");
        }


        /// <summary>
        /// Returns the TagTypes names in declaration order, the same strings GetUserTags emits.
        /// </summary>
        public static string[] TagNames => Enum.GetNames(typeof(TagTypes));

        /// <summary>
        /// Order is ignored, so {"Vip","MailService"} matches {"MailService","Vip"}. Equal length
        /// plus containment both ways is the whole test, so repeat counts are not matched:
        /// {"A","A","B"} equals {"A","B","B"}. A differing length returns false before any search.
        /// </summary>
        public bool CompareTags(string[] tags1, string[] tags2)
        {
            if (tags1 == null || tags2 == null) return false;

            if (tags1.Length != tags2.Length) return false;

            return Array.TrueForAll(tags1, t => Array.Exists(tags2, t1 => t1 == t)) &&
                   Array.TrueForAll(tags2, t => Array.Exists(tags1, t1 => t1 == t));
        }

        public void SyncMergeFields(string listId)
        {
            // The first read feeds the delete step. The second read is the list the add step
            // checks against.
            var mergeFields = _mailchimpApiClient.GetMergeFields(listId);
            RemoveObsoleteFields(mergeFields, listId);
            mergeFields = _mailchimpApiClient.GetMergeFields(listId);

            // Presence is tested case-insensitively, so an existing "dname" field counts as DNAME
            // and is not added again. Fields that already exist keep their name and type even if
            // the dictionary's differ.
            foreach (var field in CynedexFields.Values.Where(f => mergeFields.TrueForAll(rf => !rf.Value<string>("tag").Equals(f.Tag, StringComparison.InvariantCultureIgnoreCase))))
            {
                _mailchimpApiClient.AddMergeField(field.Tag, field.Name, field.Type, listId);
            }
        }


        #endregion

        #region Private methods
        // Function to remove specific Mailchimp merge fields from a list
        private void RemoveObsoleteFields(IEnumerable<JObject> mergeFields, string listId)
        {
            // Tags match case-sensitively, so "vip" is not deleted. Each match is removed by its
            // integer merge_id. None of these seven tags appears in CynedexFields, so the add step
            // never recreates them.
            foreach (var rf in mergeFields.Where(
                         rf => rf.Value<string>("tag").Equals("VIP")
                               || rf.Value<string>("tag").Equals("MSERVICE")
                               || rf.Value<string>("tag").Equals("SSERVICE")
                               || rf.Value<string>("tag").Equals("BSERVICE")
                               || rf.Value<string>("tag").Equals("CSERVICE")
                               || rf.Value<string>("tag").Equals("RSERVICE")
                               || rf.Value<string>("tag").Equals("OSERVICE")
                               ))
            {
                _mailchimpApiClient.DeleteMergeField(rf.Value<int>("merge_id"), listId);
            }
        }

        #endregion

        /// <summary>
        /// Keys into CynedexFields. GetUserMergeFields indexes every value, so adding a member here
        /// without a matching dictionary entry throws KeyNotFoundException.
        /// </summary>
        private enum MergeFieldTypes
        {
            /// <summary>
            /// The numbers are only dictionary keys. The order in which fields are built or
            /// compared follows the code and dictionary iteration, not these values.
            /// </summary>
            DisplayName = 0,
            AlternateEmailAddress = 1,
            FirstName = 2,
            MiddleInitial = 3,
            LastName = 4,
            ExternalEmailAddress = 5,
            Notes = 6,
            OrganizationLocation = 7,
            Address = 8,
            PhoneNumber = 9,
            MobilePhone = 10,
            Fax = 11,
            ServiceLevel = 12,
            JobTitle = 13,
            Company = 14,
            Department = 15,
            Office = 16,
            Manager = 17,
            HomePhone = 18,
            WebPage = 19,
            CustomerName = 20,
            OrgName = 21,

        }
        /// <summary>
        /// The member names themselves are the tag strings sent for a user, so renaming a member
        /// changes the tag.
        /// </summary>
        private enum TagTypes
        {
            Vip,
            MailService,
            RdsService,
            Office365Service
        }

        /// <summary>
        /// Every property is required, so each dictionary entry must set a tag, a name and a type.
        /// </summary>
        private sealed class MergeField
        {
            /// <summary>
            /// Used as the JSON property name in the user's merge fields and as the field tag on
            /// the list.
            /// </summary>
            public required string Tag { get; init; }
            /// <summary>
            /// Sent only when SyncMergeFields adds a missing field.
            /// </summary>
            public required string Name { get; init; }
            /// <summary>
            /// An Address type excludes the entry from the text comparison. The Phone, Url and
            /// Address types are sent only when a field is added.
            /// </summary>
            public required MergeFieldType Type { get; init; }
        }

        /// <summary>
        /// Built once and shared by all instances, with one entry per MergeFieldTypes member.
        /// Adding a user value means adding an enum member, an entry here and an assignment in
        /// GetUserMergeFields. Comparison and sync then pick the entry up on their own.
        /// </summary>
        private static readonly Dictionary<MergeFieldTypes, MergeField> CynedexFields = new()
        {
            {
                MergeFieldTypes.DisplayName,
                new MergeField()
                {
                    Tag = "DNAME",
                    Name = "Display Name",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.AlternateEmailAddress,
                new MergeField()
                {
                    Tag = "ALTEMAIL",
                    Name = "Altername Email Address",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.FirstName,
                new MergeField()
                {
                    Tag = "FNAME",
                    Name = "First",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.MiddleInitial,
                new MergeField()
                {
                    Tag = "MINITIAL",
                    Name = "Middle Initial",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.LastName,
                new MergeField()
                {
                    Tag = "LNAME",
                    Name = "Last",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.ExternalEmailAddress,
                new MergeField()
                {
                    Tag = "EXTEMAIL",
                    Name = "External Email Address",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.Notes,
                new MergeField()
                {
                    Tag = "NOTES",
                    Name = "Notes",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.OrganizationLocation,
                new MergeField()
                {
                    Tag = "LOCATION",
                    Name = "Location",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.Address,
                new MergeField()
                {
                    Tag = "ADDRESS",
                    Name = "Address",
                    Type = MergeFieldType.Address
                }
            },
            {
                MergeFieldTypes.PhoneNumber,
                new MergeField()
                {
                    Tag = "PHONE",
                    Name = "Phone",
                    Type = MergeFieldType.Phone
                }
            },
            {
                MergeFieldTypes.MobilePhone,
                new MergeField()
                {
                    Tag = "MOBILE",
                    Name = "Mobile Phone",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.Fax,
                new MergeField()
                {
                    Tag = "FAX",
                    Name = "Fax",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.ServiceLevel,
                new MergeField()
                {
                    Tag = "SLEVEL",
                    Name = "Service Level",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.JobTitle,
                new MergeField()
                {
                    Tag = "JTITLE",
                    Name = "Job Title",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.Company,
                new MergeField()
                {
                    Tag = "COMPANY",
                    Name = "Company",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.Department,
                new MergeField()
                {
                    Tag = "DEPARTMENT",
                    Name = "Department",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.Office,
                new MergeField()
                {
                    Tag = "OFFICE",
                    Name = "Office",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.Manager,
                new MergeField()
                {
                    Tag = "MANAGER",
                    Name = "Manager",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.HomePhone,
                new MergeField()
                {
                    Tag = "HPHONE",
                    Name = "Home Phone",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.WebPage,
                new MergeField()
                {
                    Tag = "WEBPAGE",
                    Name = "Web Page",
                    Type = MergeFieldType.Url
                }
            },
            {
                MergeFieldTypes.CustomerName,
                new MergeField()
                {
                    Tag = "CUSTNAME",
                    Name = "Customer Name",
                    Type = MergeFieldType.Text
                }
            },
            {
                MergeFieldTypes.OrgName,
                new MergeField()
                {
                    Tag = "ORGNAME",
                    Name = "Organization Name",
                    Type = MergeFieldType.Text
                }
            }

        
        };

    }
}
