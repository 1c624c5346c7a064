using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Data
{
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
  	public class SearchServiceItemsPagedReturnModel
    {

        [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel1
        {
            [DataMember(Order=1, IsRequired=false)]
            public int? Column1 { get; set; }
        }

        [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public class ResultSetModel2
        {
            [DataMember(Order=1, IsRequired=true)]
            public int ItemID { get; set; }
            
            [DataMember(Order=2, IsRequired=true)]
            public string ItemName { get; set; }
            
            [DataMember(Order=3, IsRequired=true)]
            public int PackageID { get; set; }
            
            [DataMember(Order=4, IsRequired=true)]
            public string PackageName { get; set; }
            
            [DataMember(Order=5, IsRequired=true)]
            public int StatusID { get; set; }
            
            [DataMember(Order=6, IsRequired=false)]
            public DateTime? PurchaseDate { get; set; }
            
            [DataMember(Order=7, IsRequired=true)]
            public int UserID { get; set; }
            
            [DataMember(Order=8, IsRequired=true)]
            public string Username { get; set; }
            
            [DataMember(Order=9, IsRequired=true)]
            public string FirstName { get; set; }
            
            [DataMember(Order=10, IsRequired=true)]
            public string LastName { get; set; }
            
            [DataMember(Order=11, IsRequired=true)]
            public string FullName { get; set; }
            
            [DataMember(Order=12, IsRequired=true)]
            public int RoleID { get; set; }
            
            [DataMember(Order=13, IsRequired=true)]
            public string Email { get; set; }
        }
        
        
        [DataMember(Order=1, IsRequired=true)]
        public List<ResultSetModel1> ResultSet1;
               
        [DataMember(Order=2, IsRequired=true)]
        public List<ResultSetModel2> ResultSet2;
    }
}
