namespace Ralvorix.Service.Domain.AssetJournal
{
    using System;

    /// <summary>
    /// SQL text whose statement type or table name the command parser cannot read.
    /// </summary>
    public class SqlCommandParserException : Exception
    {
        public SqlCommandParserException(string message) : base(message)
        {
        }

        public static SqlCommandParserException TabelNameCouldNotBeParsed(string sql)
        {
            return new SqlCommandParserException("The table name could not be parsed from: " + sql);
        }

        public static SqlCommandParserException StatementCouldNotBeParsed(string sql)
        {
            return new SqlCommandParserException("The statement type could not be parsed from: " + sql);
        }
    }
}
