/*
 * Adds a GroupId string to the values inherited from UnityAPIResponse.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class CreateGSMSiteGroupResponse: UnityAPIResponse
    {
        
        public System.String GroupId {get;set;}
        
    }
}
