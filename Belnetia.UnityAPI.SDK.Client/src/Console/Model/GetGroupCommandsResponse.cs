/*
 * Inherits every field of GetCommandsResponse and adds nothing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Belnetia.UnityAPI.SDK.Client.Console.Model
{
    public class GetGroupCommandsResponse: GetCommandsResponse
    {
    }
}
