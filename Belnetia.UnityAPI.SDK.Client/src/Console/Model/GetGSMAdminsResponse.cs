/*
 * Extends UnityAPIResponse with an Int32 TotalCount and a list of Admin entries.
 * GetGSMAdminResponse reuses this shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMAdminsResponse: UnityAPIResponse
    {
        
        public System.Int32 TotalCount {get;set;}
        
        public System.Collections.Generic.IEnumerable<Admin> Admins {get;set;}
        
    }
}
