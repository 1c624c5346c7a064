using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Belnetia.UnityAPI.SDK.ModelValidation
{
    /// <summary>
    /// Walks an object graph once per instance, collecting every annotation failure before
    /// throwing, so callers see all errors together.
    /// </summary>
    internal class ModelValidator
    {
        /// <summary>
        /// Performs validation by checking the data annotations applied to an object and objects it refers to
        /// through properties.
        /// </summary>
        /// <param name="obj"></param>
        public void Validate(object obj)
        {
            // Lists are shared across the whole walk, so an object reached by two paths is checked
            // once and its errors are reported once.
            var processedObjects = new List<object>();
            var validationResults = new List<ValidationResult>();
            ValidateRecursive(obj, ref processedObjects, ref validationResults);

            // Only throws when some rule failed; a valid graph returns silently.
            if (validationResults.Count > 0)
            {
                throw new ModelValidationException(validationResults);
            }
        }

        /// <summary>
        /// Recursively checks an object and any objects it refers to via properties for data annotations.
        /// </summary>
        /// <param name="obj">The object to validate</param>
        /// <param name="processedObjects">
        /// A list of all objects that have previously been processed.  This is required to prevent indefinite recursion
        /// where an object refers to itself.
        /// </param>
        /// <param name="totalValidationResults">The aggregated validation results for all objects that have been processed.</param>
        void ValidateRecursive(
            object obj,
            ref List<object> processedObjects,
            ref List<ValidationResult> totalValidationResults)
        {
            // Uses Equals, so two distinct objects that compare equal are treated as one and only
            // the first is validated.
            if (processedObjects.Contains(obj))
            {
                // this object has been processed
                return;
            }
            // Adds before recursing into properties, so a cycle back to this object stops at the
            // check above.
            ValidateObject(obj, ref totalValidationResults);
            processedObjects.Add(obj);

            // snag all the properties we can
            var properties = obj.GetType().GetProperties().Where(p => p.CanRead);
            // Only public readable properties are followed; fields and non-public properties are
            // never visited.
            foreach (var property in properties)
            {
                // don't recursively check strings or value types
                if (property.PropertyType == typeof(string) || property.PropertyType.GetTypeInfo().IsValueType)
                {
                    // Strings are skipped because they are enumerable and would otherwise be
                    // walked character by character.
                    continue;
                }

                // only check classes within our application
                if (!property.PropertyType.GetTypeInfo().IsClass || string.IsNullOrWhiteSpace(property.PropertyType.Namespace) || property.PropertyType.Namespace.StartsWith("Belnetia.UnityAPI.SDK", StringComparison.OrdinalIgnoreCase))
                {
                    // Indexer properties would need index arguments here and throw; the walk
                    // assumes none are present.
                    var v = obj.GetType().GetProperty(property.Name).GetValue(obj, null);
                    if (v != null)
                    {
                        // Collections are not validated themselves; only their non-null items are,
                        // each recursively.
                        var vIsEnumerable = v as IEnumerable;
                        if (vIsEnumerable != null)
                        {
                            foreach (var item in vIsEnumerable)
                            {
                                if (item != null)
                                {
                                    ValidateRecursive(item, ref processedObjects, ref totalValidationResults);
                                }
                            }
                        }
                        else
                        {
                            ValidateRecursive(v, ref processedObjects, ref totalValidationResults);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates one object's own annotations without descending into its properties; the
        /// recursion above handles nesting.
        /// </summary>
        private void ValidateObject(object model, ref List<ValidationResult> totalValidationResults)
        {
            var context = new ValidationContext(model);
            var validationResults = new List<ValidationResult>();

            // Passing true checks every attribute, not just Required, and the result flag is
            // ignored since failures are read from the list.
            Validator.TryValidateObject(model, context, validationResults, true);

            totalValidationResults.AddRange(validationResults);
        }
    }
}
