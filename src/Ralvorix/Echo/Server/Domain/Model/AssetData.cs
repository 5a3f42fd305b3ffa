/*
 * Stores one scan for an asset in two forms: Scan holds the plain bytes and ScanInternal the
 * encrypted bytes from the shared DataEncryption instance. Setting either property recomputes the
 * other, so the pair stays in step whichever side is loaded. ScanInternal is excluded from JSON,
 * so serialized output carries only the plain form.
 */
using System;
using log4net;
using Ralvorix.Echo.Server.Domain.Enum;
using Newtonsoft.Json;

namespace Ralvorix.Echo.Server.Domain.Model
{
    public class AssetData : EntityBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AssetData));
        /// <summary>
        /// One static encryptor serves every instance and both setters call it, so all AssetData
        /// values share one key and IV.
        /// </summary>
        private static readonly DataEncryption DataEncryption = new DataEncryption();

        private byte[] _scan;
        private byte[] _scanInternal;

        private Guid _assetId;
        private DateTime _date;

        public AssetData()
        {
        }
        
        public Guid AssetId
        {
            get { return _assetId; }
            set { _assetId = value; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public byte[] Scan
        {
            get { return _scan; }
            set
            {
                _scan = value;

                try
                {
                    // A null value clears the encrypted copy as well, without calling the
                    // encryptor.
                    _scanInternal = _scan == null ? null : DataEncryption.Encrypt(_scan);
                }
                catch (Exception exception)
                {
                    // On failure the new plain bytes are kept while _scanInternal keeps its
                    // previous value, so the two forms can differ; the error is logged and never
                    // rethrown.
                    Log.Error($"Exception occured encrypting data for asset: {AssetId} with size: {_scan?.Length}", exception);
                }
            }
        }
        
        [JsonIgnore]
        public byte[] ScanInternal
        {
            get { return _scanInternal; }
            set
            {
                _scanInternal = value;

                try
                {
                    // Mirrors the Scan setter: null clears both forms, and a decryption failure
                    // leaves the old _scan in place after logging.
                    _scan = _scanInternal == null ? null : DataEncryption.Decrypt(_scanInternal);
                }
                catch (Exception exception)
                {
                    Log.Error($"Exception occured decrypting data for asset: {AssetId} with size: {_scanInternal?.Length}", exception);
                }
            }
        }
    }
}
