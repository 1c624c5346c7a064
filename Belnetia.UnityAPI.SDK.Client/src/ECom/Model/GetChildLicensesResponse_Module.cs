using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
    /// <summary>
    /// A module of a child license.
    /// </summary>
    public class GetChildLicensesResponse_Module
    {
        public string Code { get; set; }

        public int Seats { get; set; }
    }
}
