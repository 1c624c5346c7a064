#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class Country
    {
        public Country()
        {
            this.States = new List<State>();
        }
    
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Id")]
        public Int32 Id { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [StringLength(255)]
        [Required]
        [MaxLength(255)]
        [Display(Name = "Name")]
        public System.String Name { get; set; }
        
        [DataMember(Order = 3, IsRequired = true)]
        [StringLength(255)]
        [Required]
        [MaxLength(255)]
        [Display(Name = "Code")]
        public System.String Code { get; set; }
        
        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "Is state required")]
        public Boolean IsStateRequired { get; set; }
        
        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Is postal code required")]
        public Boolean IsPostalCodeRequired { get; set; }
        
        [DataMember(Order = 6, IsRequired = false)]
        [StringLength(255)]
        [MaxLength(255)]
        [Display(Name = "Postal code pattern")]
        public System.String PostalCodePattern { get; set; }
    
        // countries States
        [Newtonsoft.Json.JsonIgnore]
        public virtual System.Collections.Generic.ICollection<State> States { get; set; }
    }
}
#pragma warning restore 1591
