/*
 * Extends UnityAPIResponse with a Status string and two timestamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class AddAdminStatusResponse: UnityAPIResponse
    {
        
        public System.String Status {get;set;}
        
        /// <summary>
        /// These DateTime fields are not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime InitiatedDate {get;set;}
        
        public System.DateTime StatusChangeDate {get;set;}
        
    }
}
