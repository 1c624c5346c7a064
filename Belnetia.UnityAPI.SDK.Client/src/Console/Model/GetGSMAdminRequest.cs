/*
 * Names one admin by the [Required] strings GsmKey and UserId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMAdminRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String UserId {get;set;}
        
    }
}
