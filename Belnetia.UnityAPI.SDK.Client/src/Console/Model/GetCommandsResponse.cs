/*
 * Extends UnityAPIResponse with paging values and a list of CommandModel entries.
 * GetEndpointCommandsResponse and GetGroupCommandsResponse inherit this shape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetCommandsResponse: UnityAPIResponse
    {
        
        /// <summary>
        /// TotalAvailable, PageNr and PageSize are nullable, so any of them may come back null.
        /// </summary>
        public System.Nullable<System.Int32> TotalAvailable {get;set;}
        
        public System.Nullable<System.Int32> PageNr {get;set;}
        
        public System.Nullable<System.Int32> PageSize {get;set;}
        
        public System.Collections.Generic.IEnumerable<CommandModel> Commands {get;set;}
        
    }
}
