using System;

namespace GARTATRO.Exceptions
{
    /// <summary>The session's user is gone; Global.Application_Error sends the browser to sign in again.</summary>
    public class LoggedOutException : Exception
    {
        public LoggedOutException() : base("Your session has ended. Please sign in again.")
        {
        }
    }
}
