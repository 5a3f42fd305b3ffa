/*
 * Defines an ApplicationException for client-side failures. Its static factories return preset
 * instances rather than throwing them, so callers write throw EchoClientException.AssetNotFound().
 * The factories differ only in their message text.
 */
using System;

namespace Ralvorix.Echo.Server.Domain
{
    public class EchoClientException : ApplicationException
    {
        public EchoClientException(string message)
            : base(message)
        { }

        public static EchoClientException CouldNotCreateCommunicationChannel()
        {
            return new EchoClientException("Could not create communication channel with Ralvorix Echo Server.");
        }

        public static EchoClientException AssetNotFound()
        {
            return new EchoClientException("Unknown asset.");
        }

        public static EchoClientException ResponseDoesNotContainAssetStatus()
        {
            return new EchoClientException("Response does not contain asset status. This is because the server version is to old.");
        }
    }
}
