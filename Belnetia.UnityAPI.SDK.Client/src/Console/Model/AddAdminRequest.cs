/*
 * Holds the three strings an add-admin call sends; each is [Required], so DataAnnotations
 * validation rejects a null, empty or whitespace value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class AddAdminRequest
    {
        
        [Required]
        public System.String GsmKey {get;set;}
        
        [Required]
        public System.String UserEmail {get;set;}
        
        [Required]
        public System.String ConfirmEmail {get;set;}
        
    }
}
