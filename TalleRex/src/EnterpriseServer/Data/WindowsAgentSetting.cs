using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Runtime.Serialization;
using TalleRex.EnterpriseServer.Data.Interfaces;
using Newtonsoft.Json;
using EntityState = Microsoft.EntityFrameworkCore.EntityState;

namespace TalleRex.EnterpriseServer.Data
{
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

[DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class WindowsAgentSetting
{
    [DataMember(Order = 1, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "Setting ID")]
    public int SettingId { get; set; }

    [DataMember(Order = 2, IsRequired = true)]
    [StringLength(255)]
    [Required]
    [MaxLength(255)]
    [Display(Name = "Name")]
    public string Name { get; set; }

    [DataMember(Order = 3, IsRequired = false)]
    [Display(Name = "Value")]
    public bool? Value { get; set; }

    [DataMember(Order = 4, IsRequired = false)]
    [Display(Name = "Enabled")]
    public bool? Enabled { get; set; }

    [DataMember(Order = 5, IsRequired = false)]
    [Display(Name = "Int value")]
    public int? IntValue { get; set; }

    [DataMember(Order = 6, IsRequired = false)]
    [StringLength(255)]
    [MaxLength(255)]
    [Display(Name = "String value")]
    public string StringValue { get; set; }

    [DataMember(Order = 7, IsRequired = false)]
    [Display(Name = "Bool value")]
    public bool? BoolValue { get; set; }
}

}
