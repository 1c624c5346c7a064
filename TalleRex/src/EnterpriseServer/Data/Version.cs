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
public class Version
{
    [DataMember(Order = 1, IsRequired = true)]
    [StringLength(50)]
    [Required]
    [Key]
    [MaxLength(50)]
    [Display(Name = "Database version")]
    public string DatabaseVersion { get; set; }

    [DataMember(Order = 2, IsRequired = true)]
    [Required]
    [Display(Name = "Build date")]
    public DateTime BuildDate { get; set; }
}

}
