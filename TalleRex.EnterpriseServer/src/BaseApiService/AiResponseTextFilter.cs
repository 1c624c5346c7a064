/*
 * For AI-channel requests only, rewrites the action result just before it is written, passing
 * string payloads through AiSecretNames.MaskText. It handles a ContentResult body and ObjectResult
 * values that are a string, a string array, a List<string> or one of two string-keyed dictionary
 * shapes, which go to MaskDictionary. Any other result or value type is written unchanged.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Base.Common;
using System.Linq;

namespace TalleRex.EnterpriseServer.BaseApiService
{
    /// <summary>
    /// Second layer of the AI channel security: secret values that still appear
    /// in string response payloads are replaced with their placeholders.
    /// </summary>
    public class AiResponseTextFilter : IResultFilter
    {
        public void OnResultExecuting(ResultExecutingContext context)
        {
            if (!SecretMaskingContractResolver.IsAiChannel(context.HttpContext))
                return;

            // A ContentResult with null Content skips both branches, because it is not an
            // ObjectResult either.
            if (context.Result is ContentResult contentResult && contentResult.Content != null)
            {
                contentResult.Content = AiSecretNames.MaskText(contentResult.Content);
                return;
            }

            if (context.Result is not ObjectResult objectResult || objectResult.Value == null)
                return;

            // Only these shapes are recognised. For example, an IEnumerable<string> query or a
            // Dictionary<string, int> passes through unmasked. The array and list cases build new
            // collections via Select and do not edit the action's instances.
            switch (objectResult.Value)
            {
                case string text:
                    objectResult.Value = AiSecretNames.MaskText(text);
                    break;
                case string[] texts:
                    objectResult.Value = texts.Select(AiSecretNames.MaskText).ToArray();
                    break;
                case List<string> texts:
                    objectResult.Value = texts.Select(AiSecretNames.MaskText).ToList();
                    break;
                case Dictionary<string, string> stringDictionary:
                    objectResult.Value = SecretMaskingContractResolver.MaskDictionary(stringDictionary);
                    break;
                case Dictionary<string, object?> objectDictionary:
                    objectResult.Value = SecretMaskingContractResolver.MaskDictionary(objectDictionary);
                    break;
            }
        }

        /// <summary>
        /// Nothing to do after the result is written; the interface requires this member.
        /// </summary>
        public void OnResultExecuted(ResultExecutedContext context)
        {
        }
    }
}
