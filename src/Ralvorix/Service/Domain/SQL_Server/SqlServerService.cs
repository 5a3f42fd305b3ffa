using Ralvorix.Service.Domain.SQL_Server.Enums;

namespace Ralvorix.Service.Domain.SQL_Server
{
    /// <summary>
    /// A Windows service belonging to a database server instance.
    /// </summary>
    public class SqlServerService
    {
        public string Name { get; set; }

        public string InstanceId { get; set; }

        public ServiceStartupType StartupType { get; set; }

        public ServiceState State { get; set; }
    }
}
