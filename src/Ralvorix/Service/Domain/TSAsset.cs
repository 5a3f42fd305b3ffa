using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain
{

    /// <summary>
    /// Generic interface for IClonable operations.
    /// </summary>
    [ComVisible(false)]
    public interface IClonable<T> where T : class
    {
        /// <summary>
        /// Returns a copy of the object; how deep the copy goes depends on each implementation.
        /// </summary>
        T Clone();
    }

    /// <summary>
    /// Interface for identifiable entities.
    /// </summary>
    [ComVisible(false)]
    public interface IEntity
    {
        /// <summary>
        /// Gets the unique identifier for the object.
        /// </summary>
        int Id
        {
            get;
        }
    }

    /// <summary>
    /// A scanning result that can be serialized.
    /// </summary>
    [ComVisible(false)]
    public interface IScanResult
    {
        string ToXml();
    }

   
    [ComVisible(false)]
    public enum ScanningErrorType
    {
        /// <summary>
        /// Values are explicit and persisted; 12 to 21 are skipped, so new values must not reuse
        /// existing numbers.
        /// </summary>
        ErActivescanning = 1,
        ErIPscanning = 2,
        ErWorkgroupscanning = 3,
        ErMailing = 4,
        ErInfo = 5,
        ErAborted = 6,
        ErCredentials = 7,
        ErLinuxScanning = 8,
        ErAdsiScheduledScanning = 9,
        ErUserScanning = 10,
        ErGeneralError = 11,
        /// <summary>
        /// The name starts with a zero, not the letter O.
        /// </summary>
        Er0365Scanning = 22,
        ErExchangeScanning = 23
    }
}
