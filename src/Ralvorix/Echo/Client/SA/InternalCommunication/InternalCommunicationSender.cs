/*
 * Implements ICommunicationSender over multipart HTTP posts made through Comm.Send, and turns each
 * parsed response's parameters and files into an asset status, a config text, a scan result or an
 * update stream. The _parameters dictionary is shared state: the AgentKey, OperatingSystem and
 * AssetId setters keep their entries current, and every request sends the whole dictionary. The
 * per-call values, the scan file and the client version, are added just before a send and removed
 * right after it, so later requests do not carry them. _parser holds the most recent parsed
 * response.
 */
using Ralvorix.Echo.Client.ISA;
using Ralvorix.Echo.Client.Tools;
using Ralvorix.Echo.Server.Domain;
using Ralvorix.Echo.Server.Domain.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Ralvorix.Echo.Client.SA.InternalCommunication
{
    public class InternalCommunicationSender : ICommunicationSender
    {
        private readonly string _baseUrl;
        private readonly CookieContainer _cookieContainer;
        /// <summary>
        /// Form fields sent with every request, keyed by RequestParam; the property setters
        /// overwrite an existing entry rather than add a second one, so each key appears once.
        /// </summary>
        private readonly Dictionary<RequestParam, string> _parameters
            = new Dictionary<RequestParam, string>();
        /// <summary>
        /// Files attached to a request; within this class only CreateAndSendScan adds to it, and it
        /// clears it again afterwards.
        /// </summary>
        private readonly Dictionary<RequestFile, byte[]> _files
            = new Dictionary<RequestFile, byte[]>();

        /// <summary>
        /// Parsed form of the last response, overwritten by each status, config or update call.
        /// </summary>
        private HttpMultipartParser.MultipartFormDataParser _parser;
        private int _timeoutTCP;
        private int _timeoutUDP;
        private Guid _assetId;
        private Guid _agentKey;
        private OperatingSystemFamily _operatingSystemFamily;

        public InternalCommunicationSender(string url, Guid agentKey, OperatingSystemFamily operatingSystem)
        {
            _baseUrl = url;
            AgentKey = agentKey;
            OperatingSystem = operatingSystem;
            _cookieContainer = new CookieContainer();
            _timeoutTCP = 10;
            _timeoutUDP = 10;
            if (agentKey != Guid.Empty &&
                !_parameters.ContainsKey(RequestParam.AgentKey))
            {
                _parameters.Add(RequestParam.AgentKey, agentKey.ToString());
            }
        }

        public string Url
        {
            get { return _baseUrl; }
        }

        private OperatingSystemFamily CurrentOperatingSystem
        {
            get { return _operatingSystemFamily; }
            set { _operatingSystemFamily = value; }
        }

        public OperatingSystemFamily OperatingSystem
        {
            get { return CurrentOperatingSystem; }
            set
            {
                CurrentOperatingSystem = value;
                if (!_parameters.ContainsKey(RequestParam.OperatingSystem))
                {
                    _parameters.Add(RequestParam.OperatingSystem, value.ToString());
                }
                else
                {
                    _parameters[RequestParam.OperatingSystem] = value.ToString();
                }
            }
        }

        public Guid AgentKey
        {
            get { return _agentKey; }
            // The private setter means the key is fixed for the sender's lifetime once the
            // constructor sets it.
            private set
            {
                _agentKey = value;
                if (!_parameters.ContainsKey(RequestParam.AgentKey))
                {
                    _parameters.Add(RequestParam.AgentKey, value.ToString());
                }
                else
                {
                    _parameters[RequestParam.AgentKey] = value.ToString();
                }
            }
        }

        public Guid AssetId
        {
            get { return _assetId; }
            set
            {
                _assetId = value;
                if (!_parameters.ContainsKey(RequestParam.AssetId))
                {
                    _parameters.Add(RequestParam.AssetId, value.ToString());
                }
                else
                {
                    _parameters[RequestParam.AssetId] = value.ToString();
                }
            }
        }

        public AssetStatus GetAssetStatus()
        {
            _parser = Comm.Send(Url, RequestAction.AssetStatus,
                _parameters,
                _files,
                _cookieContainer);
            // A response that arrived but has no Status field raises
            // ResponseDoesNotContainAssetStatus; a null response skips this check and is reported
            // by the next one as AssetNotFound.
            if (_parser != null && !_parser.Parameters.ContainsKey(RequestParam.Status.ToString()))
            {
                throw EchoClientException.ResponseDoesNotContainAssetStatus();
            }
            AssetStatus status;
            // Status text that Enum.TryParse cannot read as an AssetStatus also ends in
            // AssetNotFound.
            if (_parser == null ||
                !Enum.TryParse(_parser.Parameters[RequestParam.Status.ToString()].Data, out status))
            {
                throw EchoClientException.AssetNotFound();
            }
            return status;
        }

        public string GetConfigFile()
        {
            _parser = Comm.Send(Url, RequestAction.Config,
                _parameters,
                _files,
                _cookieContainer);
            // No response, or no part named config.cfg, yields an empty string rather than an
            // exception.
            if (_parser == null ||
                _parser.Files.FindIndex(x => x.Name == "config.cfg") < 0)
            {
                return string.Empty;
            }
            // The part's data is read to the end as text, using StreamReader's default UTF-8
            // decoding.
            using (var reader = new StreamReader(_parser.Files.Find(x => x.Name == "config.cfg").Data))
            {
                return reader.ReadToEnd();
            }
        }

        public bool CreateAndSendScan(byte[] content)
        {
            // Dictionary.Add throws if a Scan entry is already present, so each call depends on
            // the previous call having cleared _files.
            _files.Add(RequestFile.Scan, content);
            bool retVal = Send(Url, RequestAction.ScanData,
                _parameters,
                _files,
                _cookieContainer);
            // Cleared after the send so the scan bytes are not sent again with later requests.
            _files.Clear();
            return retVal;
        }

        /// <summary>
        /// Reduces a send to success or failure: any non-null parsed response counts as success,
        /// whatever it contains.
        /// </summary>
        private bool Send(string url, RequestAction action,
            Dictionary<RequestParam, string> parameters, Dictionary<RequestFile, byte[]> files,
            CookieContainer cookieContainer)
        {
            var response = Comm.Send(url,
                action, parameters, files, cookieContainer);
            if (response == null)
            {
                Log.Verbose("Sendscan - No response from server.");
                return false;
            }
            return true;
        }

        public System.IO.MemoryStream UpdateClient(string dalteLorVersion)
        {
            // The client version is a per-call field; Add throws if a ClientVersion entry is
            // already present.
            _parameters.Add(RequestParam.ClientVersion, dalteLorVersion);
            _parser = Comm.Send(Url, RequestAction.Update, 
                _parameters,
                _files,
                _cookieContainer);
            // Removed right after the send so other requests go out without it.
            _parameters.Remove(RequestParam.ClientVersion);
            var ms = new MemoryStream();
            // With no response, or no part named file, the caller gets an empty stream rather than
            // null.
            if (_parser == null || 
                _parser.Files.FindIndex(x => x.Name == "file") < 0)
            {
                return ms;
            }
            // The part's data is cast to MemoryStream, which throws InvalidCastException for any
            // other stream type; that same stream object is returned to the caller.
            var file = (MemoryStream)_parser.Files.Find(x => x.Name == "file").Data;
            if (file != null)
            {
                ms = file;
            }
            return ms;
        }
    }
}
