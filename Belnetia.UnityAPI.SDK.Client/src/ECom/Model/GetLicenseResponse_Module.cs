using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
    /// <summary>
    /// A module of a license.
    /// </summary>
    public class GetLicenseResponse_Module
    {
        public string Code { get; set; }

        public int Seats { get; set; }
    }
}
