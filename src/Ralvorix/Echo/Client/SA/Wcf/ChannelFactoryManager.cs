/*
 * Supplies WCF channels from ChannelFactory objects held in a static cache, so every instance
 * shares the same factories. GetFactory creates and opens a factory on the first use of a key
 * while holding one lock, and CreateChannel hooks each new channel's Faulted event. A faulted
 * factory is closed and dropped from the cache, so the next request for its key builds a new one.
 * The static constructor also installs a process-wide certificate callback that requires an
 * authorized subject name before deferring to the previously installed check, and Dispose closes
 * every cached factory, not only those this instance created.
 */
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain.Enum;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;

namespace Ralvorix.Echo.Client.SA.Wcf
{
    /// <summary>
    /// Caches one opened ChannelFactory per service interface type, endpoint name and address in a
    /// process-wide dictionary shared by all instances.
    /// </summary>
    public class ChannelFactoryManager : IDisposable
    {
        private static readonly Dictionary<string, ChannelFactory> channels = new Dictionary<string, ChannelFactory>();
        private static readonly object locker = new object();
        private static readonly ILog Log = LogManager.GetLogger(typeof(ChannelFactoryManager));
        /// <summary>
        /// The two accepted subject names, one with the CN= prefix and one without it, compared
        /// ignoring case.
        /// </summary>
        private static readonly string AuthorizedCertSubject = "CN=agent-updates.example";
        private static readonly string AuthorizedCertSubject2 = "agent-updates.example";
        /// <summary>
        /// The callback that was installed before this class's static constructor ran, or null if
        /// there was none.
        /// </summary>
        private static readonly RemoteCertificateValidationCallback DefaultRemoteCertificateValidationCallback;

        static ChannelFactoryManager()
        {
            Log.Debug("Add custom RemoteCertificateValidationCallback");
            // Runs once per process, before the class is first used; the previous global callback
            // is kept so it can still be consulted after the subject check.
            DefaultRemoteCertificateValidationCallback = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = IsCertificationValid;
        }

        #region Remote Certificate Validation

        /// <summary>
        /// A certificate passes only if its subject is authorized and then either the previous
        /// callback accepts it or, when there is none, there are no SSL policy errors.
        /// </summary>
        private static bool IsCertificationValid(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            Log.Debug("Custom RemoteCertificateValidation Called");

            try
            {
                // An unauthorized subject raises SecurityNegotiationException and is denied here;
                // a null certificate raises ArgumentNullException, which this catch does not
                // handle.
                ValidateCertificate(certificate);
            }
            catch (SecurityNegotiationException se)
            {
                Log.Debug("Invalid Certificate.", se);
                return false; //it is not a security certificate i am after, deny.
            }

            if (DefaultRemoteCertificateValidationCallback != null)
            {
                return DefaultRemoteCertificateValidationCallback(sender, certificate, chain, sslPolicyErrors);
            }

            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private static void ValidateCertificate(X509Certificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            CertificateSubjectName name = new CertificateSubjectName(certificate);
            if (!IsAuthorizedCertificate(name))
            {
                throw new SecurityNegotiationException(string.Format("Certificate subject is not authorized: {0}", name));
            }
        }

        /// <summary>
        /// True when the subject's Name equals either configured string regardless of case, so
        /// CN=agent-updates.example and AGENT-UPDATES.EXAMPLE both match.
        /// </summary>
        private static bool IsAuthorizedCertificate(CertificateSubjectName name)
        {
            return new[] { AuthorizedCertSubject, AuthorizedCertSubject2 }
                .Any(x => string.Equals(x, name.Name, StringComparison.OrdinalIgnoreCase));
        }

        #endregion Remote Certificate Validation

        public virtual T CreateChannel<T>() where T : class
        {
            // Uses the endpoint configuration named ITCPAssetService with no explicit address.
            return CreateChannel<T>("ITCPAssetService");
        }

        public virtual T CreateChannel<T>(string endpointConfigurationName) where T : class
        {
            return CreateChannel<T>(endpointConfigurationName, null);
        }

        public virtual T CreateChannel<T>(string endpointConfigurationName, string endpointAddress) where T : class
        {
            // Each channel gets a Faulted handler that closes or aborts it once it breaks.
            var result = GetFactory<T>(endpointConfigurationName, endpointAddress).CreateChannel();
            ((IClientChannel)result).Faulted += ChannelFaulted;
            return result;
        }

        protected virtual ChannelFactory<T> GetFactory<T>(string endpointConfigurationName, string endpointAddress) where T : class
        {
            // Keyed by type, endpoint name and address, so each endpoint of T has its own factory.
            var key = typeof(T).AssemblyQualifiedName + "|" + endpointConfigurationName + "|" + endpointAddress;
            // Lookup, creation, opening and insertion all happen under one lock, so concurrent
            // callers cannot open two factories for the same key, but a slow Open holds up every
            // other caller. With a null address the key ends in a bare separator, such as
            // Ns.IAssetService, Asm|AssetService|.
            lock (locker)
            {
                ChannelFactory factory;
                if (channels.TryGetValue(key, out factory))
                {
                    var factory1 = factory;
                    // The stored factory was created as ChannelFactory<T> for this key's type, so
                    // the cast returns it rather than null.
                    return factory1 as ChannelFactory<T>;
                }
                //if the factory is not there, create it,
                factory = CreateFactory<T>(endpointConfigurationName, endpointAddress);
                //and add it to the registry
                channels.Add(key, factory);
                var result = factory;
                return result as ChannelFactory<T>;
            }
        }

        private ChannelFactory CreateFactory<T>(string endpointConfigurationName, string endpointAddress)
        {
            Log.Debug("CreateFactory address: " + endpointAddress + ",  endpoint " + endpointConfigurationName);
            ChannelFactory factory = null;

            // An explicit address bypasses the configuration file and gets a BasicHttpsBinding
            // built in code; with no address, the named endpoint from configuration is used.
            if (!string.IsNullOrEmpty(endpointAddress))
            {
                if (!endpointAddress.ToLowerInvariant().StartsWith("http"))
                {
                    endpointAddress = $@"http://{endpointAddress}";
                }

                // Transport security, a 104857600-byte (100 MiB) message limit, and five-minute
                // send and receive timeouts.
                var basicHttpsBinding = new BasicHttpsBinding
                {
                    Security = { Mode = BasicHttpsSecurityMode.Transport },
                    MaxReceivedMessageSize = 104857600,
                    SendTimeout = new TimeSpan(0, 0, 5, 0),
                    ReceiveTimeout = new TimeSpan(0, 0, 5, 0),
                };
                var endpointAddress1 = new EndpointAddress(endpointAddress);
                // Create the proxy.  
                factory = new ChannelFactory<T>(basicHttpsBinding, endpointAddress1);
            }
            else
            {
                factory = new ChannelFactory<T>(endpointConfigurationName);
            }
            // The fault handler is attached before Open, and the factory is opened before it is
            // cached, so GetFactory hands out factories that have already been opened.
            factory.Faulted += ChannelFactoryFaulted;
            factory.Open();
            return factory;
        }

        private void ChannelFaulted(object sender, EventArgs e)
        {
            var channel = (IClientChannel)sender;
            try
            {
                // Close is tried first; if it throws, as it can on a faulted object, Abort tears
                // the channel down at once.
                channel.Close();
            }
            catch
            {
                channel.Abort();
            }
            // This handler runs on whoever raised the Faulted event, so the fault is only logged.
            Log.Warn("Error, a channel faulted. (closed for being broken)");
        }

        private void ChannelFactoryFaulted(object sender, EventArgs e)
        {
            var factory = (ChannelFactory)sender;
            try
            {
                factory.Close();
            }
            catch
            {
                factory.Abort();
            }
            // The factory's entry is looked up and removed under the lock that GetFactory takes.
            lock (locker)
            {
                // If no entry holds this factory, FirstOrDefault yields a default pair whose Key
                // is null and nothing is removed; otherwise the next GetFactory call for that key
                // builds a new factory.
                var key = channels.FirstOrDefault(c => c.Value == factory).Key;
                if (key != null)
                {
                    channels.Remove(key);
                }
            }
            Log.Warn("Error, Factory faulted. (closed for being broken)");
        }

        #region Desctructor

        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion Implementation of IDisposable

        /// <summary>
        /// Does nothing when disposing is false; otherwise it closes every factory in the shared
        /// cache, aborting any whose Close throws, and empties the cache, which affects all
        /// instances.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            lock (locker)
            {
                foreach (var key in channels.Keys)
                {
                    var factory = channels[key];
                    try
                    {
                        factory.Close();
                    }
                    catch
                    {
                        factory.Abort();
                    }
                }
                channels.Clear();
            }
        }

        #endregion Desctructor
    }
}
