using System;

namespace GARTATRO.Exceptions
{
    /// <summary>
    /// An error whose message is meant for the user: handlers return it to the page instead of
    /// logging it. Data carries a value for the page (for example the id of a conflicting asset).
    /// </summary>
    public class CustomException : Exception
    {
        public CustomException(string message) : base(message)
        {
        }

        public CustomException(string message, string data) : base(message)
        {
            Data = data;
        }

        public new string Data { get; }
    }
}
