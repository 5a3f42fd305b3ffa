/*
 * A result with separate error and validation messages and flags; the generic form adds a
 * covariant, typed Result.
 */
namespace Ralvorix.Service.Utilities
{
    public interface IServiceResult
    {
        string ErrorMessage { get; }
        bool HasError { get; }
        string ValidationError { get; }
        bool HasValidationErrror { get; }
        string GetErrorMessage();
    }

    public interface IServiceResult<out T> : IServiceResult
    {
        T Result { get; }
    }
}
