/*
 * Builds a Mailchimp-style merge-field payload and a tag list for one organization user, compares
 * such payloads and tag sets, and brings a list's merge-field definitions in line with a fixed
 * static table. CynedexFields maps each field kind to a tag, a display name and a field type.
 * GetUserMergeFields writes values under those tags, CompareMergeFields reads them back by the
 * same tags, and SyncMergeFields creates the table entries the list lacks. Sync first deletes a
 * hard-coded set of tags and then refetches the list's fields before deciding what to add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Extensions;
using Newtonsoft.Json.Linq;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Mailchimp
{
    /// <summary>
    /// Holds no per-user state. The only instance data is the API client, and every remote call
    /// goes through it.
    /// </summary>
    public class MergeFieldsManager
    {
        #region Nested types

        /// <summary>
        /// Used only as keys into CynedexFields, so the enum's member order has no effect on the
        /// tags or names sent out.
        /// </summary>
        private enum MergeFieldTypes
        {
            DisplayName,
            AlternateEmailAddress,
            FirstName,
            MiddleInitial,
            LastName,
            ExternalEmailAddress,
            Notes,
            OrganizationLocation,
            Address,
            PhoneNumber,
            MobilePhone,
            Fax,
            ServiceLevel,
            JobTitle,
            Company,
            Department,
            Office,
            Manager,
            HomePhone,
            WebPage,
            CustomerName,
            OrgName
        }

        /// <summary>
        /// One row of the field table. Tag is both the JSON key in user payloads and the tag of the
        /// list field. Type is passed to AddMergeField, and CompareMergeFields uses it to single
        /// out the address field.
        /// </summary>
        private class MergeField
        {
            public string Tag { get; set; }
            public string Name { get; set; }
            public MergeFieldType Type { get; set; }
        }

        /// <summary>
        /// Each member's name becomes the tag text through ToString, so renaming a member changes
        /// the tag that GetUserTags returns.
        /// </summary>
        private enum TagTypes
        {
            Vip,
            MailService,
            SkypeService,
            BlackBeryService,
            CrmService,
            RdsService,
            Office365Service
        }

        #endregion

        private readonly MailchimpApiClient _mailchimpApiClient;

        public MergeFieldsManager(MailchimpApiClient apiClient)
        {
            _mailchimpApiClient = apiClient;
        }

        /// <summary>
        /// Adding an entry here makes SyncMergeFields create the field and CompareMergeFields
        /// compare it. GetUserMergeFields must be extended by hand to fill it, or the payloads will
        /// lack that key. ADDRESS is the only entry of type Address, which is compared as a nested
        /// object.
        /// </summary>
        private static readonly Dictionary<MergeFieldTypes, MergeField> CynedexFields =
            new Dictionary<MergeFieldTypes, MergeField>
            {
                {MergeFieldTypes.DisplayName, new MergeField {Tag = "DNAME", Name = "Display Name", Type = MergeFieldType.Text}},
                {MergeFieldTypes.AlternateEmailAddress, new MergeField {Tag = "ALTEMAIL", Name = "Altername Email Address", Type = MergeFieldType.Text}},
                {MergeFieldTypes.FirstName, new MergeField {Tag = "FNAME", Name = "First", Type = MergeFieldType.Text}},
                {MergeFieldTypes.MiddleInitial, new MergeField {Tag = "MINITIAL", Name = "Middle Initial", Type = MergeFieldType.Text}},
                {MergeFieldTypes.LastName, new MergeField {Tag = "LNAME", Name = "Last", Type = MergeFieldType.Text}},
                {MergeFieldTypes.ExternalEmailAddress, new MergeField {Tag = "EXTEMAIL", Name = "External Email Address", Type = MergeFieldType.Text}},
                {MergeFieldTypes.Notes, new MergeField {Tag = "NOTES", Name = "Notes", Type = MergeFieldType.Text}},
                {MergeFieldTypes.OrganizationLocation, new MergeField {Tag = "LOCATION", Name = "Location", Type = MergeFieldType.Text}},
                {MergeFieldTypes.Address, new MergeField {Tag = "ADDRESS", Name = "Address", Type = MergeFieldType.Address}},
                {MergeFieldTypes.PhoneNumber, new MergeField {Tag = "PHONE", Name = "Phone", Type = MergeFieldType.Phone}},
                {MergeFieldTypes.MobilePhone, new MergeField {Tag = "MOBILE", Name = "Mobile Phone", Type = MergeFieldType.Text}},
                {MergeFieldTypes.Fax, new MergeField {Tag = "FAX", Name = "Fax", Type = MergeFieldType.Text}},
                {MergeFieldTypes.ServiceLevel, new MergeField {Tag = "SLEVEL", Name = "Service Level", Type = MergeFieldType.Text}},
                {MergeFieldTypes.JobTitle, new MergeField {Tag = "JTITLE", Name = "Job Title", Type = MergeFieldType.Text}},
                {MergeFieldTypes.Company, new MergeField {Tag = "COMPANY", Name = "Company", Type = MergeFieldType.Text}},
                {MergeFieldTypes.Department, new MergeField {Tag = "DEPARTMENT", Name = "Department", Type = MergeFieldType.Text}},
                {MergeFieldTypes.Office, new MergeField {Tag = "OFFICE", Name = "Office", Type = MergeFieldType.Text}},
                {MergeFieldTypes.Manager, new MergeField {Tag = "MANAGER", Name = "Manager", Type = MergeFieldType.Text}},
                {MergeFieldTypes.HomePhone, new MergeField {Tag = "HPHONE", Name = "Home Phone", Type = MergeFieldType.Text}},
                {MergeFieldTypes.WebPage, new MergeField {Tag = "WEBPAGE", Name = "Web Page", Type = MergeFieldType.Url}},
                {MergeFieldTypes.CustomerName, new MergeField {Tag = "CUSTNAME", Name = "Customer Name", Type = MergeFieldType.Text}},
                {MergeFieldTypes.OrgName, new MergeField {Tag = "ORGNAME", Name = "Organization Name", Type = MergeFieldType.Text}}
            };

        /// <summary>
        /// Returns one JObject keyed by tag, with every value set to a non-null string or, for
        /// ADDRESS, a nested object. The organization and customer arguments are dereferenced
        /// directly, so they must not be null.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject GetUserMergeFields(OrganizationUserExtra user, Organization organization, CoreEnterpriseServer.UserInfo customer)
        {
            // The address is trimmed before the empty check, so an address of "   " becomes "" and
            // then "-".
            var address = user.Address?.Trim() ?? "-";
            if (address.IsNullOrEmpty()) address = "-";
            // A null or empty zip is sent as "00000", while a null or empty city or state is sent
            // as "-".
            var zip = user.Zip ?? "";
            if (zip.IsNullOrEmpty()) zip = "00000";
            // Unlike the address parts, the external email gets no placeholder and stays "" when
            // missing.
            var eEmail = user.ExternalEmail ?? "";
            var city = user.City ?? "";
            if (city.IsNullOrEmpty()) city = "-";
            var state = user.State ?? "";
            if (state.IsNullOrEmpty()) state = "-";

            var res = new JObject();

            var displayNameTag = CynedexFields[MergeFieldTypes.DisplayName].Tag;
            res[displayNameTag] = user.DisplayName ?? "";

            var displayAltEmailTag = CynedexFields[MergeFieldTypes.AlternateEmailAddress].Tag;
            res[displayAltEmailTag] = user.AlternateEmailAddress ?? "";

            var displayFNameTag = CynedexFields[MergeFieldTypes.FirstName].Tag;
            res[displayFNameTag] = user.FirstName ?? "";

            var middleInitialTag = CynedexFields[MergeFieldTypes.MiddleInitial].Tag;
            res[middleInitialTag] = user.Initials ?? "";

            var LastNameTag = CynedexFields[MergeFieldTypes.LastName].Tag;
            res[LastNameTag] = user.LastName ?? "";

            var extAddrTag = CynedexFields[MergeFieldTypes.ExternalEmailAddress].Tag;
            res[extAddrTag] = eEmail;

            var notesTag = CynedexFields[MergeFieldTypes.Notes].Tag;
            res[notesTag] = user.Notes?.Trim() ?? "";

            var orgLocationTag = CynedexFields[MergeFieldTypes.OrganizationLocation].Tag;
            res[orgLocationTag] = user.OrganizationLocationName ?? "";

            var addressTag = CynedexFields[MergeFieldTypes.Address].Tag;
            // These six keys are exactly the ones CompareAddresses reads, so both places must
            // change together. addr2 is always empty, and country falls back to "" rather than
            // "-".
            res[addressTag] = new JObject
            {
                ["addr1"] = address,
                ["addr2"] = "",
                ["city"] = city,
                ["zip"] = zip,
                ["state"] = state,
                ["country"] = user.Country ?? "",
            };

            var phoneTag = CynedexFields[MergeFieldTypes.PhoneNumber].Tag;
            res[phoneTag] = user.BusinessPhone ?? ""; 

            var mobilePhoneTag = CynedexFields[MergeFieldTypes.MobilePhone].Tag;
            res[mobilePhoneTag] = user.MobilePhone ?? "";

            var faxTag = CynedexFields[MergeFieldTypes.Fax].Tag;
            res[faxTag] = user.Fax ?? "";

            var serviceLevelTag = CynedexFields[MergeFieldTypes.ServiceLevel].Tag;
            res[serviceLevelTag] = user.ServiceLevelName ?? "";

            var jobTitleTag = CynedexFields[MergeFieldTypes.JobTitle].Tag;
            res[jobTitleTag] = user.JobTitle ?? "";

            var companyTag = CynedexFields[MergeFieldTypes.Company].Tag;
            res[companyTag] = user.Company ?? "";

            var departmentTag = CynedexFields[MergeFieldTypes.Department].Tag;
            res[departmentTag] = user.Department ?? "";

            var officeTag = CynedexFields[MergeFieldTypes.Office].Tag;
            res[officeTag] = user.Office ?? "";

            var managerTag = CynedexFields[MergeFieldTypes.Manager].Tag;
            // A user with no manager gets "", not a null-reference error.
            res[managerTag] = user.Manager?.DisplayName ?? "";

            var homePhoneTag = CynedexFields[MergeFieldTypes.HomePhone].Tag;
            res[homePhoneTag] = user.HomePhone ?? "";

            var webPageTag = CynedexFields[MergeFieldTypes.WebPage].Tag;
            res[webPageTag] = user.WebPage ?? "";

            var orgNameTag = CynedexFields[MergeFieldTypes.OrgName].Tag;
            res[orgNameTag] = organization.Name ?? "";

            var custNameTag = CynedexFields[MergeFieldTypes.CustomerName].Tag;
            res[custNameTag] = customer.CompanyName ?? "";

            return res;
        }

        /// <summary>
        /// Checks each service flag independently, so one user can receive several tags.
        /// o365ResourceGroups is only scanned when the user flags earlier in a condition are false,
        /// but a null array throws in that case.
        /// </summary>
        public string[] GetUserTags(OrganizationUserExtra user, CoreEnterpriseServer.Base.o365.O365ResourceGroups[] o365ResourceGroups)
        {
            var tags = new List<string>();

            if (user.IsVIP) tags.Add(TagTypes.Vip.ToString());
            // Any account type other than a plain User gets the mail tag.
            if (user.AccountType != ExchangeAccountType.User) tags.Add(TagTypes.MailService.ToString());
            // The Skype tag comes from either the Lync or OCS flag on the user or from a Lync
            // resource group.
            if (user.IsLyncUser || user.IsOCSUser || o365ResourceGroups.Any(g => g == CoreEnterpriseServer.Base.o365.O365ResourceGroups.Lync)) tags.Add(TagTypes.SkypeService.ToString());
            if (user.IsBlackBerryUser) tags.Add(TagTypes.BlackBeryService.ToString());
            // A non-empty CRM user id or a CRM resource group adds the CRM tag.
            if (!(user.CrmUserId == System.Guid.Empty) || o365ResourceGroups.Any(g => g == CoreEnterpriseServer.Base.o365.O365ResourceGroups.CRM)) tags.Add(TagTypes.CrmService.ToString());
            if (user.IsRDSUser) tags.Add(TagTypes.RdsService.ToString());
            if (user.IsO365Account) tags.Add(TagTypes.Office365Service.ToString());

            // The tag order follows the checks above, and CompareTags ignores order.
            return tags.ToArray();
        }

        /// <summary>
        /// Returns false when either payload is null. It compares every non-address table field as
        /// a string and stops at the first mismatch, then decides on the address. A key missing
        /// from both payloads reads as null on each side and counts as equal.
        /// </summary>
        public bool CompareMergeFields(JObject fields1, JObject fields2)
        {
            if (fields1 == null || fields2==null)return false;

            var res = true;
            foreach (var name in CynedexFields.Keys)
            {
                if (CynedexFields[name].Type != MergeFieldType.Address)
                {
                    res &= fields1.Value<string>(CynedexFields[name].Tag) == fields2.Value<string>(CynedexFields[name].Tag);
                    // Once res is false the method returns, so the &= never carries a false value
                    // into later iterations.
                    if (!res) return false;
                }
            }

            // CompareAddresses reads from both objects without checks, so both payloads need an
            // ADDRESS object by this point.
            return CompareAddresses(fields1.Value<JObject>(CynedexFields[MergeFieldTypes.Address].Tag),
                fields2.Value<JObject>(CynedexFields[MergeFieldTypes.Address].Tag));
        }

        /// <summary>
        /// Compares only the six keys that GetUserMergeFields writes. Any other key inside the
        /// address object is ignored.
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
        /// Tests whether two tag arrays hold the same tags in any order. Null or different lengths
        /// give false. After that it only checks that each tag appears somewhere in the other
        /// array. For example, ["Vip","Vip","RdsService"] against ["Vip","RdsService","RdsService"]
        /// has length 3 on both sides, and every element is found in the other array, so the result
        /// is true.
        /// </summary>
        public bool CompareTags(string[] tags1, string[] tags2)
        {
            if (tags1 == null || tags2 == null)
                return false;
            if (tags1.Length != tags2.Length)
                return false;

            return tags1.All(t => tags2.Any(t1 => t1 == t)) && tags2.All(t => tags1.Any(t1 => t1 == t));
        }

        /// <summary>
        /// The order of calls matters. The obsolete fields are deleted first and the list is
        /// fetched again, so the missing-tag check sees the list after those deletions.
        /// </summary>
        public void SyncMergeFields(string listId)
        {
            var mergeFields = _mailchimpApiClient.GetMergeFields(listId);

            RemoveObsoleteFields(mergeFields, listId);

            mergeFields = _mailchimpApiClient.GetMergeFields(listId);

            // A table entry is added only when no list field has exactly its tag, in a
            // case-sensitive match. An existing field with the same tag but a different name or
            // type is left unchanged.
            var mergeFieldTypes = CynedexFields.Values.Where(f => mergeFields.All(rf => !rf.Value<string>("tag").Equals(f.Tag)));
            foreach (var mergeFieldType in mergeFieldTypes)
            {
                _mailchimpApiClient.AddMergeField(mergeFieldType.Tag, mergeFieldType.Name, mergeFieldType.Type, listId);
            }
        }

        /// <summary>
        /// Deletes each list field whose tag equals one of the seven listed tags, looked up by its
        /// merge_id.
        /// </summary>
        private void RemoveObsoleteFields(List<JObject> mergeFields, string listId)
        {
            foreach (var mf in mergeFields.Where(rf =>
                    rf.Value<string>("tag").Equals("VIP") || 
                    rf.Value<string>("tag").Equals("MSERVICE") || 
                    rf.Value<string>("tag").Equals("SSERVICE") || 
                    rf.Value<string>("tag").Equals("BSERVICE") || 
                    rf.Value<string>("tag").Equals("CSERVICE") || 
                    rf.Value<string>("tag").Equals("RSERVICE") || 
                    rf.Value<string>("tag").Equals("OSERVICE") ))
            {
                // Each field object is expected to carry an integer merge_id, and that id is what
                // the delete call takes.
                _mailchimpApiClient.DeleteMergeField(mf.Value<int>("merge_id"), listId);
            }
        }
    }
}
