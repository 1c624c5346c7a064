using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
    /// <summary>
    /// A module of the license a trial module was added to.
    /// </summary>
    public class AddTrialModuleResponse_Module
    {
        public string Code { get; set; }

        public int Seats { get; set; }
    }
}
