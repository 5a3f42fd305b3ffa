namespace Ralvorix.Service.Utilities.Data
{
    /// <summary>
    /// A table joined into a batched delete: the deleted table's ReferencedKey equals this table's
    /// ForeignKey.
    /// </summary>
    public class JoinTable
    {
        public JoinTable(string tableName, string referencedKey, string foreignKey)
        {
            TableName = tableName;
            ReferencedKey = referencedKey;
            ForeignKey = foreignKey;
        }

        public string TableName { get; }
        public string ReferencedKey { get; }
        public string ForeignKey { get; }
    }
}
