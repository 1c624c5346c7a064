using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace TalleRex.EnterpriseServer.Base.Common;

    /// <summary>
    /// Success carries Value with an empty error list; failure carries default(T) and the given
    /// errors.
    /// </summary>
    public class Result<T>
    {
        public bool IsSuccess { get; }
        public T Value { get; }
        public IReadOnlyList<Error> Errors { get; }

        /// <summary>
        /// Lets System.Text.Json rebuild the read-only properties when it deserializes.
        /// </summary>
        [JsonConstructor]
        [Newtonsoft.Json.JsonConstructor] // the TalleRex.EnterpriseServer.Client client's serializer, now that a second constructor stands
        public Result(bool isSuccess, T value, List<Error> errors)
        {
            IsSuccess = isSuccess;
            Value = value;
            Errors = errors;
        }

        public static Result<T> Success(T value)
        {
            return new(isSuccess: true, value, new List<Error>());
        }

        public static Result<T> Failure(params Error[] errors)
        {
            // Failure() with no arguments still gives IsSuccess false with an empty error list.
            return new(isSuccess: false, value: default, errors.ToList());
        }

        /// <summary>A failure with one unexpected error of the given text (the portal's DocumentationTagsHandler answers an exception so).</summary>
        public Result(string error) : this(false, default, new List<Error> { new Error(ResultErrorType.Unexpected, "Error", error) })
        {
        }
    }
