namespace TalleRex.EnterpriseServer.Data
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;

    [DataContract]
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public class ExchangeAccountPasswordResetState
    {
        public ExchangeAccountPasswordResetState()
        {
            NotifyAfter = DateTime.Now;
            RestoreType = "Email";
            NumberOfReminders = 0;
        }

        [DataMember(Order = 1, IsRequired = true)]
        [Required]
        [Key]
        [Display(Name = "Account ID")]
        public int AccountId { get; set; }


        [DataMember(Order = 2, IsRequired = true)]
        [Required]
        [Display(Name = "Notify after")]
        public System.DateTime NotifyAfter { get; set; }


        [DataMember(Order = 3, IsRequired = true)]
        [Required]
        [MaxLength(10)]
        [StringLength(10)]
        [Display(Name = "Restore type")]
        public string RestoreType { get; set; }


        [DataMember(Order = 4, IsRequired = false)]
        [Display(Name = "Address")]
        public string Address { get; set; }


        [DataMember(Order = 5, IsRequired = false)]
        [MaxLength(256)]
        [StringLength(256)]
        [Display(Name = "Reset reason")]
        public string ResetReason { get; set; }


        [DataMember(Order = 6, IsRequired = true)]
        [Required]
        [Display(Name = "Number of reminders")]
        public int NumberOfReminders { get; set; }


        [DataMember(Order = 7, IsRequired = false)]
        [Display(Name = "Last reminder time")]
        public Nullable<System.DateTime> LastReminderTime { get; set; }


        [Newtonsoft.Json.JsonIgnore]
        public virtual ExchangeAccount ExchangeAccount { get; set; }
    }
}
