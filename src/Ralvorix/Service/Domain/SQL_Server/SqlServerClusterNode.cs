namespace Ralvorix.Service.Domain.SQL_Server
{
    /// <summary>
    /// One node of a database server's failover cluster.
    /// </summary>
    public class SqlServerClusterNode
    {
        public string Name { get; set; }
    }
}
