/*
 * Extends Module with an Int32 Seats value and a nullable EndDate, where null means no date is
 * set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMDetailsModule: Module
    {
        
        public System.Int32 Seats {get;set;}
        
        public System.Nullable<System.DateTime> EndDate {get;set;}
        
    }
}
