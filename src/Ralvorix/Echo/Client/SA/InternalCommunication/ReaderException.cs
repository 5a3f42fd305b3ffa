using System;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    /// <summary>
    /// Multipart content that cannot be parsed.
    /// </summary>
    public class ReaderException : Exception
    {
        public ReaderException(string message) : base(message)
        {
        }
    }
}
