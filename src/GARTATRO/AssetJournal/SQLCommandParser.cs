/*
 * Reads a SQL command's kind from its first keyword and extracts the table it writes to, using one
 * regular expression per kind. GetTableName trims the text and takes the kind from the caller or
 * from GetStatementType. It returns the matched name upper-cased with square brackets removed, or
 * null when the kind is not insert, update or delete or when nothing matches.
 */
using System.Text.RegularExpressions;
using System.Data;
using System;

namespace GARTATRO.AssetJournal
{

    public static class SQLCommandParser
    {

        private static Regex REGEX_PARSE_STATEMENT_TYPE_INSERT
            = new Regex(@"^INSERT", RegexOptions.IgnoreCase);

        private static Regex REGEX_PARSE_STATEMENT_TYPE_UPDATE
            = new Regex(@"^UPDATE", RegexOptions.IgnoreCase);

        private static Regex REGEX_PARSE_STATEMENT_TYPE_DELETE
            = new Regex(@"^DELETE", RegexOptions.IgnoreCase);


        /// <summary>
        /// For "INSERT INTO [tblAssets] (A) VALUES (1)" the match is " [tblAssets] ", cut at the
        /// first "(", and GetTableName turns it into "TBLASSETS".
        /// </summary>
        private static Regex REGEX_PARSE_TABLE_NAME_INSERT
            = new Regex("(?<=(INSERT)( *?)(INTO)?)(?!.*INTO)(.*?)(?=\\()", RegexOptions.IgnoreCase);

        private static Regex REGEX_PARSE_TABLE_NAME_UPDATE
            = new Regex(@"(?<=update ).*?(?= set)", RegexOptions.IgnoreCase);

        /// <summary>
        /// This pattern matches only when the text contains "where", so a delete without a WHERE
        /// clause gives null.
        /// </summary>
        private static Regex REGEX_PARSE_TABLE_NAME_DELETE
            = new Regex(@"(?<=(delete)( *?)(from)?)(?!(?:(?!where).)*from)(.*?)(?=where)", RegexOptions.IgnoreCase);


        public static string GetTableName(string commandText, StatementType? statementType = null)
        {
            string sqlText = commandText.Trim();

            Regex regexTarget = null;



            var st = statementType ?? GetStatementType(sqlText);

            if (st == null)
                return null;

            switch (st)
            {
                case StatementType.Insert:
                    regexTarget = REGEX_PARSE_TABLE_NAME_INSERT;
                    break;

                case StatementType.Update:
                    regexTarget = REGEX_PARSE_TABLE_NAME_UPDATE;
                    break;

                case StatementType.Delete:
                    regexTarget = REGEX_PARSE_TABLE_NAME_DELETE;
                    break;

                default:
                    return null;
            }

            var result = regexTarget.Match(sqlText);

            if (result.Success)
                return result.ToString().Trim().Replace("[","").Replace("]","").ToUpperInvariant();

            return null;
        }

        public static StatementType? GetStatementType(string sqlText)
        {
            // The patterns are anchored at the start, so text with leading spaces, passed here
            // untrimmed, returns null.
            if (REGEX_PARSE_STATEMENT_TYPE_INSERT.IsMatch(sqlText))
                return StatementType.Insert;


            if (REGEX_PARSE_STATEMENT_TYPE_UPDATE.IsMatch(sqlText))
                return StatementType.Update;


            if (REGEX_PARSE_STATEMENT_TYPE_DELETE.IsMatch(sqlText))
                return StatementType.Delete;

            return null;
        }

    }
}
