/*
 * Maps an error type number to its name.
 */
namespace Ralvorix.Service.Domain
{
    public class ErrorType
    {
        public int ErrorTypeId { get; set; }

        public string ErrorName { get; set; }
    }
}
