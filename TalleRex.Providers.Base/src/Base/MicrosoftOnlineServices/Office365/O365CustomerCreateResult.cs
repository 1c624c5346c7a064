/*
 * Customer creation result with IDs and password details. Under DataContract serialization only
 * TenantId is marked DataMember, so the other properties declared here are left out.
 */
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    [DataContract]
    public class O365CustomerCreateResult : ResultObject {

        public Nullable<Guid> CustomerId { get; set; }
        [DataMember]
        public Nullable<Guid> TenantId { get; set; }
        public string Password { get; set; }
        public int PasswordId { get; set; }
    }
}
