using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ThirdParty.Json.LitJson;

namespace Belnetia.UnityAPI.SDK.ModelValidation
{
    /// <summary>
    /// Exception thrown when a model is not valid according to its DataAnnotations.
    /// The exception message will contain a JSON formatted message
    /// which will look like this:
    /// 
    ///  [{
    ///  	"MemberName": "Email",
    ///  	"Error": "Email must be a valid email address."
    ///  }, {
    ///  	"MemberName": "New Password",
    ///  	"Error": "New Password is required."
    ///  },
    ///  {
    ///  	"MemberName": "New Password",
    ///  	"Error": "New Password must be at least 5 characters."
    ///  }]
    /// </summary>
    public class ModelValidationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelValidationException" /> class.
        /// </summary>
        public ModelValidationException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelValidationException" /> class with a specified error message.
        /// </summary>
        /// <param name="message"> The message that describes the error.</param>
        public ModelValidationException(string message)
            : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelValidationException" /> class with a specified error message and a
        /// reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message"> The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or a null reference (Nothing
        /// in Visual Basic) if no inner exception is specified.
        /// </param>
        public ModelValidationException(string message, Exception inner)
            : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelValidationException" /> class with a specified error message.
        /// </summary>
        /// <param name="validationResults"> The validation results that describe the error.</param>
        public ModelValidationException(List<ValidationResult> validationResults)
            : base(GenerateMessage(validationResults)) { }

        /// <summary>
        /// Builds one entry per member name, so a result naming two members yields two entries with
        /// the same error text, and a result with no member names yields none at all.
        /// </summary>
        static string GenerateMessage(List<ValidationResult> validationResults)
        {
            // Formatting failures are caught and returned as the message text, because an
            // exception thrown here would replace the validation exception being constructed.
            try
            {
                var errors = new List<ModelValidationExceptionErrorMessage>();
                foreach (var result in validationResults)
                {
                    foreach (var memberName in result.MemberNames)
                    {
                        errors.Add(new ModelValidationExceptionErrorMessage(memberName, result.ErrorMessage));
                    }
                }

                // Serializes the list as a JSON array of objects with MemberName and Error fields,
                // the shape shown in the class summary.
                return JsonMapper.ToJson(errors);
            }
            catch (Exception ex)
            {
                // A null results list also lands here, so the message then describes that failure
                // instead of being JSON.
                return string.Format("Error generating model validation exception message: {0}.", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Represents an error message.
    /// </summary>
    public class ModelValidationExceptionErrorMessage
    {
        /// <summary>
        /// Initializes the class.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="error">The error.</param>
        public ModelValidationExceptionErrorMessage(string memberName, string error)
        {
            // Both values are kept as given; null is allowed and is serialized as null.
            MemberName = memberName;
            Error = error;
        }

        public string MemberName { get; set; }
        public string Error { get; set; }
    }
}
