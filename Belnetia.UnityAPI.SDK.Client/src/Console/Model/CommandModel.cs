using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    /// <summary>
    /// A command sent to an endpoint, and its state.
    /// </summary>
    public class CommandModel
    {
        public System.String EndpointId {get;set;}

        public System.String Command {get;set;}

        public System.String CommandState {get;set;}
    }
}
