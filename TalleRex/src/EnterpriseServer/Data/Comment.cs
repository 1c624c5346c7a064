#pragma warning disable 1591

namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    [DataContract]
    public class Comment
    {
        
        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Comment ID")]
        public Int32 CommentId { get; set; }
        
        [DataMember(Order = 2, IsRequired = true)]
        [StringLength(50)]
        [Required]
        [MaxLength(50)]
        [Display(Name = "Item type ID")]
        public System.String ItemTypeId { get; set; }
        
        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [Display(Name = "Item ID")]
        public Int32 ItemId { get; set; }
        
        [DataMember(Order = 4, IsRequired = true)]
        [Required]
        [Display(Name = "User ID")]
        public Int32 UserId { get; set; }
        
        [DataMember(Order = 5, IsRequired = true)]
        [Required]
        [Display(Name = "Created date")]
        public System.DateTime CreatedDate { get; set; }
        
        [DataMember(Order = 6, IsRequired = false)]
        [Display(Name = "Comment text")]
        public System.String CommentText { get; set; }
        
        [DataMember(Order = 7, IsRequired = false)]
        [Display(Name = "Severity ID")]
        public Int32? SeverityId { get; set; }
    
        // Users Comments
        [Newtonsoft.Json.JsonIgnore]
        public virtual User User { get; set; }
    
        
        public Comment()
        {
            this.CreatedDate = System.DateTime.Now;
        }
    }

}
#pragma warning restore 1591
