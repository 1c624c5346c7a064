/*
 * Is a plain record of an Int32 Id with a Name and a Description. GetDNSPBlockReasonsResponse
 * returns a list of these.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class DNSPBlockReason
    {
        
        public System.Int32 Id {get;set;}
        
        public System.String Name {get;set;}
        
        public System.String Description {get;set;}
        
    }
}
