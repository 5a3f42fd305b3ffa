/*
 * Defines the abstract base for client builds, holding a version string, the client file bytes and
 * an operating-system family. The KnownType attributes let a DataContractSerializer accept
 * WindowsClient, MacClient and LinuxClient wherever a Client is declared, so serialized instances
 * keep their concrete type.
 */
using System;
using System.Runtime.Serialization;
using Ralvorix.Echo.Server.Domain.Enum;

namespace Ralvorix.Echo.Server.Domain.Model
{
    [KnownType(typeof(WindowsClient))]
    [KnownType(typeof(MacClient))]
    [KnownType(typeof(LinuxClient))]
    public abstract class Client : EntityBase
    {
        private string _version;
        private byte[] _clientFile;
        private OperatingSystemFamily _operatingSystemFamily;

        protected Client() { }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public byte[] ClientFile
        {
            get { return _clientFile; }
            set { _clientFile = value; }
        }

        public OperatingSystemFamily ClientType
        {
            get { return _operatingSystemFamily; }
            set { _operatingSystemFamily = value; }
        }
    }
}
