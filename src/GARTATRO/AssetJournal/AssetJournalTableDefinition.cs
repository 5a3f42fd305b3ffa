namespace GARTATRO.AssetJournal
{
    /// <summary>A table whose row changes the asset journal records, with the column that identifies a row.</summary>
    public class AssetJournalTableDefinition
    {
        public AssetJournalTableDefinition(string tableName, string primaryKeyColumnName, bool enabled)
        {
            TableName = tableName;
            PrimaryKeyColumnName = primaryKeyColumnName;
            Enabled = enabled;
        }

        public string TableName { get; }
        public string PrimaryKeyColumnName { get; }
        public bool Enabled { get; }
    }
}
