/*
 * Error kinds of a failed result, 0 to 7; ValidationError is the default 0, which DataValidation
 * shares.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public enum ResultErrorType
    {
        ValidationError,
        BadRequest,
        NotFound,
        Conflict,
        Unauthorized,
        Forbidden,
        ExternalService,
        Unexpected,
        // The automation API's name of ValidationError.
        DataValidation = ValidationError
    }
}
