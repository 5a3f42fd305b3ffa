/*
 * Defines an application exception type whose factory methods build instances carrying fixed
 * message keys.
 */
namespace Ralvorix.Service.Domain
{
    using System;

    public class EchoException : ApplicationException
    {
        public EchoException(string message)
            : base(message)
        {
        }

        #region Static Helper methods

        /// <summary>
        /// Each helper only builds the exception, with its message equal to the method name. The
        /// caller must still throw it, as in throw EchoException.AssetDoesNotExists().
        /// </summary>
        public static EchoException AssetDoesNotExists()
        {
            const string msg = "AssetDoesNotExists";
            return new EchoException(msg);
        }

        public static EchoException CompanyIsNotValid()
        {
            const string msg = "CompanyIsNotValid";
            return new EchoException(msg);
        }

        public static EchoException AssetIsNotEnabled()
        {
            const string msg = "AssetIsNotEnabled";
            return new EchoException(msg);
        }

        public static EchoException InstallerNotFoundForVersion()
        {
            const string msg = "InstallerNotFoundForVersion";
            return new EchoException(msg);
        }

        #endregion
    }
}
