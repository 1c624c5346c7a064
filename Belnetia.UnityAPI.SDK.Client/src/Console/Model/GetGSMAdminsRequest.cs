/*
 * Carries only GsmKey, which is [Required].
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMAdminsRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
    }
}
