/*
 * Inherits TotalCount, Deleted and Policies from GetGSMPoliciesResponse and adds nothing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGSMPolicyResponse: GetGSMPoliciesResponse
    {
    }
}
