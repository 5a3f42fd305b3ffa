namespace Ralvorix.Service.Domain.SQL_Server
{
    /// <summary>
    /// A database of a database server instance with its file sizes in KB.
    /// </summary>
    public class SqlServerDatabase
    {
        public string Name { get; set; }

        public int DataFilesSizeKb { get; set; }

        public int LogFilesSizeKb { get; set; }

        public int LogFilesUsedSizeKb { get; set; }
    }
}
