namespace Ralvorix.Service.IDL.Infrastructure
{
    using System.Data;

    /// <summary>
    /// Reads the statement type and the target table of a command's SQL text.
    /// </summary>
    public interface ISqlCommandParser
    {
        string GetTableName(IDbCommand cmd, StatementType? statementType = null);

        StatementType GetStatementType(string sqlText);
    }
}
