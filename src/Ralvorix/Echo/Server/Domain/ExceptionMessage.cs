/*
 * Holds one error message for EchoException together with a string-keyed dictionary of parameters.
 * The message is fixed at construction, while Parameters starts empty and can be filled or
 * replaced.
 */
using System.Collections.Generic;

namespace Ralvorix.Echo.Server.Domain
{
    public class ExceptionMessage
    {
        private readonly string _message;
        private Dictionary<string, object> _parameters;

        /// <summary>
        /// The optional argument lets new ExceptionMessage() create an entry whose Message is null.
        /// </summary>
        public ExceptionMessage(string message = null)
        {
            _message = message;
            Parameters = new Dictionary<string, object>();
        }

        public string Message
        {
            get { return _message; }
        }

        public Dictionary<string, object> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public static ExceptionMessage AssetGroupContainsChildren()
        {
            return new ExceptionMessage("AssetGroup contains assets.");
        }
    }
}
