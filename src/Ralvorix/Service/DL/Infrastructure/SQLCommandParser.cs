namespace Ralvorix.Service.DL.Infrastructure
{
    using System;
    using System.Data;
    using System.Text.RegularExpressions;
    using Ralvorix.Service.Domain.AssetJournal;
    using Ralvorix.Service.IDL.Infrastructure;
    
    /// <summary>
    /// Parser to parse insert, updates, deletes and bulkcopy statements
    /// Will be used to fill the assetJournal
    /// </summary>
    public class SQLCommandParser : ISqlCommandParser
    {
        /// <summary>
        /// Used to parse the statement type of a statement
        /// </summary>
        private static readonly Regex RegexParseStatementTypeInsert = new Regex(@"^(\s*)INSERT", RegexOptions.IgnoreCase);

        /// <summary>
        /// Used to parse the statement type of a statement
        /// </summary>
        private static readonly Regex RegexParseStatementTypeUpdate = new Regex(@"^(\s*)UPDATE", RegexOptions.IgnoreCase);

        /// <summary>
        /// Used to parse the statement type of a statement
        /// </summary>
        private static readonly Regex RegexParseStatementTypeDelete = new Regex(@"^(\s*)DELETE", RegexOptions.IgnoreCase);

        /// <summary>
        /// Used to parse the statement type of a statement
        /// </summary>
        private static readonly Regex RegexParseStatementTypeSelect = new Regex(@"^(\s*)SELECT", RegexOptions.IgnoreCase);

        /// <summary>
        /// Used to parse the statement type of a statement
        /// </summary>
        private static readonly Regex RegexParseStatementTypeBatch = new Regex(@"^(\s*)BATCH", RegexOptions.IgnoreCase);

        /// <summary>
        /// Used to parse the name of a table
        /// </summary>
        private static readonly Regex RegexParseTableNameInsert = new Regex(@"(?<=(INSERT)( *?)(INTO)?)(?!.*INTO)(.*?)(?=\()", RegexOptions.IgnoreCase);

        /// <summary>
        /// Used to parse the name of a table
        /// </summary>
        private static readonly Regex RegexParseTableNameUpdate = new Regex(@"(?<=UPDATE ).*?(?=\sSET)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Used to parse the name of a table
        /// </summary>
        private static readonly Regex RegexParseTableNameDelete = new Regex(@"(?<=(DELETE)(\s*?)(FROM)?)(?!\s*FROM)(.*?)(?=where)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns the tablename
        /// </summary>
        public string GetTableName(IDbCommand cmd, StatementType? statementType = null)
        {
            string sql = cmd.CommandText;

            Regex regex;
            // The optional statementType argument is ignored, and the type is always re-derived
            // from the text. Non-DML statements give null.
            switch (GetStatementType(sql))
            {
                case StatementType.Insert:
                    regex = RegexParseTableNameInsert;
                    break;
                case StatementType.Update:
                    regex = RegexParseTableNameUpdate;
                    break;
                case StatementType.Delete:
                    regex = RegexParseTableNameDelete;
                    break;
                default:
                    return null;
            }

            Match match = regex.Match(sql);
            if (match.Success)
            {
                string match2 = match.ToString();
                // Brackets are stripped and the name upper-cased. For example, " [dbo].[Assets] "
                // becomes "DBO.ASSETS".
                return match2.Trim().Replace("[", string.Empty).Replace("]", string.Empty).ToUpperInvariant();
            }

            // Reached when the pattern fails, for example an INSERT without a parenthesised column
            // list, or a DELETE without WHERE.
            throw SqlCommandParserException.TabelNameCouldNotBeParsed(sql);
        }

        /// <summary>
        /// Returns the statementtype
        /// </summary>
        public StatementType GetStatementType(string sqlText)
        {
            // Only the leading keyword counts, matched case-insensitively after optional
            // whitespace. Text starting with a comment or WITH is rejected.
            if (RegexParseStatementTypeInsert.IsMatch(sqlText))
            {
                return StatementType.Insert;
            }
            if (RegexParseStatementTypeUpdate.IsMatch(sqlText))
            {
                return StatementType.Update;
            }
            if (RegexParseStatementTypeDelete.IsMatch(sqlText))
            {
                return StatementType.Delete;
            }
            if (RegexParseStatementTypeSelect.IsMatch(sqlText))
            {
                return StatementType.Select;
            }
            if (RegexParseStatementTypeBatch.IsMatch(sqlText))
            {
                return StatementType.Batch;
            }

            // Any other leading keyword throws instead of returning a default.
            throw SqlCommandParserException.StatementCouldNotBeParsed(sqlText);
        }
    }
}
