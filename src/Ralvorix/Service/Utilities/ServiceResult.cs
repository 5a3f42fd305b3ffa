/*
 * Carries the outcome of a service call: an error message, a separate validation error and, in the
 * generic form, a value set only through the constructor.
 */
namespace Ralvorix.Service.Utilities
{
    using System.Diagnostics;

    public class ServiceResult : IServiceResult
    {
        public ServiceResult()
        {
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public bool HasError
        {
            // Uses IsNullOrEmpty, so a whitespace-only message counts as an error, unlike
            // ValidationError.
            get { return !string.IsNullOrEmpty(ErrorMessage); }
        }

        public bool HasValidationErrror
        {
            get { return !string.IsNullOrWhiteSpace(ValidationError); }
        }

        public string ValidationError
        {
            get;
            set;
        }

        public string GetErrorMessage()
        {
            // Errors take priority; with neither set this returns ValidationError, possibly null.
            return HasError ? ErrorMessage : ValidationError;
        }
    }

    public class ServiceResult<T> : ServiceResult, IServiceResult<T>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T _result;

        public ServiceResult()
        {
        }

        public ServiceResult(T result)
        {
            this._result = result;
        }

        public T Result
        {
            get { return this._result; }
        }
    }
}
