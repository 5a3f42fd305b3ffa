using System;
using System.Diagnostics;

namespace Ralvorix.Echo.Shared.Tools
{
    /// <summary>
    /// Implements Chrono
    /// </summary>
    public sealed class Chrono : IDisposable
    {
        #region Variables

        /// <summary>
        /// Times the span between construction and Dispose; meant for a using block.
        /// </summary>
        private readonly Stopwatch _stopwatch;
        private readonly string _topic;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Chrono" /> class.
        /// </summary>
        /// <param name="topic"></param>
        public Chrono(string topic)
        {
            _topic = topic;
            _stopwatch = new Stopwatch();
            // Timing starts here, so setup done by the caller before construction is not counted.
            _stopwatch.Start();
        }

        #endregion Constructors

        #region Public methods
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Stop before reading so the printed value is fixed; a second Dispose prints again
            // with the same total.
            _stopwatch.Stop();
            Console.WriteLine($"{_topic}: {_stopwatch.ElapsedMilliseconds} ms");
        }

        #endregion Public methods
    }
}
