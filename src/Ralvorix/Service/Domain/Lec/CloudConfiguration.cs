/*
 * Holds the settings and sync state for a cloud link. Four sensitive values are each kept in two
 * forms, a plain value and an encrypted string. Setting either form recomputes the other through
 * one shared static DataEncryption instance, so whichever form is assigned last decides both.
 * Encryption or decryption errors are logged and swallowed, leaving the counterpart field at its
 * previous value. Null or blank encrypted text clears the plain value.
 */
namespace Ralvorix.Service.Domain.Lec
{
    using System;
    using System.Runtime.InteropServices;
    using Utilities.Encryption;
    using Utilities.Logging;

    [ComVisible(false)]
    public class CloudConfiguration
    {
        /// <summary>
        /// One static instance serves every CloudConfiguration, so all encrypt and decrypt calls
        /// from all instances go through it.
        /// </summary>
        private static readonly DataEncryption Encryption = new DataEncryption();

        /// <summary>
        /// Each plain field pairs with the Internal field after it, and only the property setters
        /// keep a pair in step.
        /// </summary>
        private long? _clientKey;
        private string _clientKeyInternal;
        private long? _installKey;
        private string _installKeyInternal;

        private string _refreshToken;
        private string _refreshTokenInternal;
        private string _accessToken;
        private string _accessTokenInternal;

        /// <summary>
        /// The error logs include this id, so it should be assigned before the encrypted properties
        /// during loading; otherwise messages report 0.
        /// </summary>
        public int CloudConfigurationId { get; set; }

        public bool? EnablePushToCloud { get; set; }

        public bool IsPushToCloudEnabled { get; set; }

        public string ClientName { get; set; }

        public string UserName { get; set; }

        public string ScanningServerName { get; set; }

        public string UserDomain { get; set; }

        public string FeedbackMessage { get; set; }

        public long? ClientKey
        {
            get { return _clientKey; }
            set
            {
                _clientKey = value;
                try
                {
                    // A null key clears the encrypted form; otherwise the number's text, for
                    // example 12345 as "12345", is encrypted.
                    _clientKeyInternal = !_clientKey.HasValue ? null : Encryption.Encrypt(_clientKey.ToString());
                }
                catch (Exception ex)
                {
                    // When this fires, the plain value is already stored but _clientKeyInternal
                    // keeps its earlier content, so the two can disagree.
                    Logging.Error($"Error encrypting ClientKey for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public string ClientKeyInternal
        {
            get { return _clientKeyInternal; }
            set
            {
                _clientKeyInternal = value;
                try
                {
                    // Blank or whitespace text yields null. Otherwise the decrypted text must
                    // parse as a long, and text that does not parse, such as "abc", also yields
                    // null without any log entry.
                    _clientKey = string.IsNullOrWhiteSpace(_clientKeyInternal) ? null : (long.TryParse(Encryption.Decrypt(_clientKeyInternal), out long clientKey) ? (long?)clientKey : null);
                }
                catch (Exception ex)
                {
                    Logging.Error($"Error decrypting ClientKey for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public long? InstallKey
        {
            get { return _installKey; }
            set
            {
                _installKey = value;
                try
                {
                    _installKeyInternal = !_installKey.HasValue ? null : Encryption.Encrypt(_installKey.ToString());
                }
                catch (Exception ex)
                {
                    Logging.Error($"Error encrypting InstallKey for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public string InstallKeyInternal
        {
            get { return _installKeyInternal; }
            set
            {
                _installKeyInternal = value;
                try
                {
                    // Follows the same rule as ClientKeyInternal, so decrypted text that is not a
                    // number leaves InstallKey null silently.
                    _installKey = string.IsNullOrWhiteSpace(_installKeyInternal) ? null : (long.TryParse(Encryption.Decrypt(_installKeyInternal), out long installKey) ? (long?)installKey : null);
                }
                catch (Exception ex)
                {
                    Logging.Error($"Error decrypting InstallKey for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public string RefreshToken
        {
            get { return _refreshToken; }
            set
            {
                _refreshToken = value;
                try
                {
                    // Only null skips encryption here, so an empty token is encrypted, while the
                    // Internal setter treats blank encrypted text as no token.
                    _refreshTokenInternal = _refreshToken == null ? null : Encryption.Encrypt(_refreshToken);
                }
                catch (Exception ex)
                {
                    Logging.Error($"Error encrypting RefreshToken for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public string RefreshTokenInternal
        {
            get { return _refreshTokenInternal; }
            set
            {
                _refreshTokenInternal = value;
                try
                {
                    _refreshToken = string.IsNullOrWhiteSpace(_refreshTokenInternal) ? null : Encryption.Decrypt(_refreshTokenInternal);
                }
                catch (Exception ex)
                {
                    Logging.Error($"Error decrypting RefreshToken for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public string AccessToken
        {
            get { return _accessToken; }
            set
            {
                _accessToken = value;
                try
                {
                    // A null token stores null in the encrypted field, and any other value,
                    // including an empty string, is encrypted.
                    _accessTokenInternal = _accessToken == null ? _accessToken : Encryption.Encrypt(_accessToken);
                }
                catch (Exception ex)
                {
                    Logging.Error($"Error encrypting AccessToken for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public string AccessTokenInternal
        {
            get { return _accessTokenInternal; }
            set
            {
                _accessTokenInternal = value;
                try
                {
                    // Decrypted token text is stored as it is, with no parsing, unlike the two key
                    // properties.
                    _accessToken = string.IsNullOrWhiteSpace(_accessTokenInternal)
                        ? null
                        : Encryption.Decrypt(_accessTokenInternal);
                }
                catch (Exception ex)
                {
                    Logging.Error($"Error decrypting AccessToken for CloudConfiguration {CloudConfigurationId}.", ex);
                }
            }
        }

        public string UserDisplayName { get; set; }

        /// <summary>
        /// A new configuration starts as Unlinked until an initializer or loader assigns another
        /// status.
        /// </summary>
        public CloudConfigurationStatus Status { get; set; } = CloudConfigurationStatus.Unlinked;

        public DateTime? LastSyncedDateTime { get; set; }

        public int? NumberOfLastSyncedRecords { get; set; }

        public int NumberOfFailedAttempts { get; set; }

        public bool IsDeleted { get; set; }
    }
}
