/*
 * Exposes a text description of an object for use in logs.
 */
namespace Ralvorix.Service.Utilities.Logging
{
    public interface IHasLoggingDescription
    {
        string LoggingDescription { get; }
    }
}
