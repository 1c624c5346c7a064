namespace TalleRex.EnterpriseServer.Data {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;

    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class SslCertificate
    {
        [DataMember(IsRequired = true, Order = 1), Required(), Key, Display(Name = @"Id")]
        public int Id { get; set; }

        [DataMember(IsRequired = true, Order = 2), Required(), Key, Display(Name = @"User ID")]
        public int UserId { get; set; }

        [DataMember(IsRequired = true, Order = 3), Required(), Key, Display(Name = @"Site ID")]
        public int SiteId { get; set; }

        [DataMember(IsRequired = false, Order = 4), MaxLength(255), StringLength(255), Display(Name = @"Friendly name")]
        public string FriendlyName { get; set; }

        [DataMember(IsRequired = false, Order = 5), MaxLength(255), StringLength(255), Display(Name = @"Hostname")]
        public string Hostname { get; set; }

        [DataMember(IsRequired = false, Order = 6), Display(Name = @"Distinguished name")]
        public string DistinguishedName { get; set; }

        [DataMember(IsRequired = false, Order = 7), MaxLength, Display(Name = @"Csr")]
        public string Csr { get; set; }

        [DataMember(IsRequired = false, Order = 8), Display(Name = @"Csrl ength")]
        public int? CsrLength { get; set; }

        [DataMember(IsRequired = false, Order = 9), MaxLength, Display(Name = @"Certificate")]
        public string Certificate { get; set; }

        [DataMember(IsRequired = false, Order = 10), MaxLength, Display(Name = @"Hash")]
        public string Hash { get; set; }

        [DataMember(IsRequired = false, Order = 11), Display(Name = @"Installed")]
        public bool? Installed { get; set; }

        [DataMember(IsRequired = false, Order = 12), Display(Name = @"Is renewal")]
        public bool? IsRenewal { get; set; }

        [DataMember(IsRequired = false, Order = 13), Display(Name = @"Valid from")]
        public DateTime? ValidFrom { get; set; }

        [DataMember(IsRequired = false, Order = 14), Display(Name = @"Expiry date")]
        public DateTime? ExpiryDate { get; set; }

        [DataMember(IsRequired = false, Order = 15), Display(Name = @"Serial number")]
        public string SerialNumber { get; set; }

        [DataMember(IsRequired = false, Order = 16), MaxLength, Display(Name = @"Pfx")]
        public string Pfx { get; set; }

        [DataMember(IsRequired = false, Order = 17), Display(Name = @"Previous ID")]
        public int? PreviousId { get; set; }

        [DataMember(IsRequired = true, Order = 18), Required(), Key, Display(Name = @"Is lets encrypt certificate")]
        public bool IsLetsEncryptCertificate { get; set; }

        [DataMember(IsRequired = false, Order = 19), Display(Name = @"San")]
        public string San { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SslCertificate()
        {
            IsLetsEncryptCertificate = false;
        }
    }
}
