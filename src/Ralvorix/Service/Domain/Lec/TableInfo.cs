namespace Ralvorix.Service.Domain.Lec
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class TableInfo.
    /// </summary>
    [ComVisible(false)]
    public class TableInfo
    {
        /// <summary> The reference type </summary>
        public RefType RefType { get; set; }

        /// <summary> The name of this object </summary>
        public string Name { get; }
        /// <summary> The table name </summary>
        public string TableName { get; }
        /// <summary> The schema name </summary>
        public string SchemaName { get; }
        /// <summary> The reference by list, containing object names</summary>
        public List<string> ReferencedBy { get; } = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TableInfo" /> class.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        public TableInfo(string name)
        {
            Name = name;
            // Splitting only happens when the name holds a dot, so a plain name never gets a
            // schema and is used whole as the table name.
            if (name.Contains("."))
            {
                // Empty entries are dropped, so "dbo..Users" still yields two parts: "dbo" and
                // "Users".
                var parts = name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // Only an exact "schema.table" pair is split. Names with three or more parts, like
                // "db.dbo.Users", keep the full name as the table name and no schema.
                if (parts.Length == 2)
                {
                    SchemaName = parts[0];
                    TableName = parts[1];
                }
                else
                {
                    TableName = Name;
                }
            }
            else
            {
                TableName = Name;
            }
            // The flag value is ORed in here, so the starting RefType depends on what RefType.None
            // is defined as.
            AddRefType(RefType.None);
        }

        /// <summary>
        /// Adds the type of the reference.
        /// </summary>
        /// <param name="referenceType">Type of the reference.</param>
        public void AddRefType(RefType referenceType)
        {
            // Once the value is RefAndRefBy, further calls leave it unchanged.
            if (this.RefType == RefType.RefAndRefBy)
            {
            }
            else
            {
                // Flags build up across calls and are never cleared, so adding a type can only
                // widen the value.
                this.RefType |= referenceType;
                // When both directions have been added, the combined flags are replaced by the
                // single RefAndRefBy value.
                if(this.RefType == (RefType.ReferencedBy | RefType.References))
                {
                    this.RefType = RefType.RefAndRefBy;
                }
            }
        }

        /// <summary>
        /// Returns a string that represents the object.
        /// </summary>
        /// <returns>A string that represents the object.</returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
