using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalleRex.Providers.Common
{
    /// <summary>
    /// Outcome of a provider or controller call. A new result is not a success until a caller
    /// sets IsSuccess; every AddError turns it into a failure.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ResultObject
    {
        public ResultObject()
        {
            ErrorCodes = new List<string>();
            InfoMessages = new List<string>();
        }

        [DataMember]
        public bool IsSuccess { get; set; }

        /// <summary>Error codes and error texts, in the order they were added.</summary>
        [DataMember]
        public List<string> ErrorCodes { get; set; }

        [DataMember]
        public List<string> InfoMessages { get; set; }

        public void AddError(string errorCode)
        {
            AddError(errorCode, null);
        }

        /// <summary>
        /// Marks the result failed and records the code, then the exception's message when it
        /// says something the code does not.
        /// </summary>
        public void AddError(string errorCode, Exception ex)
        {
            IsSuccess = false;
            if (ErrorCodes == null)
                ErrorCodes = new List<string>();

            if (!string.IsNullOrEmpty(errorCode))
                ErrorCodes.Add(errorCode);

            if (ex != null && !string.IsNullOrEmpty(ex.Message) && ex.Message != errorCode)
                ErrorCodes.Add(ex.Message);
        }

        // The name the Teams controller gives AddError: marks the result failed with the code.
        public void SetError(string errorCode)
        {
            AddError(errorCode);
        }

        // Office365LicensesController folds each user's sync result into the organization's: a failure
        // fails the whole, and the codes and messages are kept in order.
        public void Join(ResultObject other)
        {
            if (other == null)
                return;
            if (!other.IsSuccess)
                IsSuccess = false;
            if (other.ErrorCodes != null)
                (ErrorCodes ??= new List<string>()).AddRange(other.ErrorCodes);
            if (other.InfoMessages != null)
                (InfoMessages ??= new List<string>()).AddRange(other.InfoMessages);
        }
    }

    [DataContract]
    [Serializable]
    public class BoolResult : ResultObject
    {
        [DataMember]
        public bool Value { get; set; }
    }

    /// <summary>
    /// A file path handed to the server as an object, so it travels in a request body.
    /// </summary>
    [DataContract]
    [Serializable]
    public class FileNameContainer
    {
        public FileNameContainer()
        {
        }

        public FileNameContainer(string fileName)
        {
            FileName = fileName;
        }

        [DataMember]
        public string FileName { get; set; }
    }
}
