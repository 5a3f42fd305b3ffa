/*
 * Entity tying a RegId and a list of system registry entries to an echo configuration through its
 * id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ralvorix.Service.Domain.Echo
{
    [ComVisible(false)]
    public class EchoRegistryKey : EntityBase
    {
        public Guid EchoConfigId { get; set; }

        public string RegId { get; set; }

        public List<SystemRegistry> RegistryKeys { get; set; }
    }
}
