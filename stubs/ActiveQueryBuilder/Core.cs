// Stand-in for ActiveQueryBuilder.Core (a paid library that is not served): the metadata settings
// that the report editor's query builder is given, kept for the editor's later requests, and the
// database's tables and views (with their fields) read for the editor's object tree. Only the
// members the code and the editor's page call.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace ActiveQueryBuilder.Core
{
    [Flags]
    public enum MetadataType
    {
        Database = 1,
        Schema = 2,
        Table = 4,
        View = 8,
        Field = 16
    }

    /// <summary>One database object (database, schema, table, view) with its children.</summary>
    public class MetadataItem
    {
        public string Name { get; set; }
        public MetadataType Type { get; set; }
        public bool Default { get; set; }
        public List<MetadataItem> Items { get; } = new List<MetadataItem>();
    }

    public delegate void ItemMetadataLoadedEventHandler(object sender, MetadataItem item, MetadataType loadTypes);

    /// <summary>The loaded objects; ItemMetadataLoaded is raised when an item's children have been read.</summary>
    public class MetadataContainer
    {
#pragma warning disable CS0067 // the stand-in reads no databases or schemas, whose loading raises it
        public event ItemMetadataLoadedEventHandler ItemMetadataLoaded;
#pragma warning restore CS0067
    }

    /// <summary>Which objects to take or leave out: Object is a name pattern ('%' any text).</summary>
    public class MetadataFilterItem
    {
        public bool Exclude { get; set; }
        public bool CaseSensitive { get; set; }
        public string Object { get; set; }
        public MetadataType ObjectTypes { get; set; }

        /// <summary>True when the item is of the filter's types (any, when none are set) and its name fits the pattern (any, when none).</summary>
        internal bool Matches(MetadataItem item)
        {
            if (ObjectTypes != 0 && (ObjectTypes & item.Type) == 0)
            {
                return false;
            }
            if (string.IsNullOrEmpty(Object))
            {
                return true;
            }
            string pattern = "^" + Regex.Escape(Object).Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(item.Name ?? "", pattern, CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }
    }

    public class MetadataFilter : List<MetadataFilterItem>
    {
        public new MetadataFilterItem Add()
        {
            var item = new MetadataFilterItem();
            base.Add(item);
            return item;
        }

        /// <summary>Whether the filter lets the item through: no excluding item matches it, and some including item does when there are any.</summary>
        internal bool Allows(MetadataItem item)
        {
            if (this.Any(f => f.Exclude && f.Matches(item)))
            {
                return false;
            }
            var including = this.Where(f => !f.Exclude).ToList();
            return including.Count == 0 || including.Any(f => f.Matches(item));
        }
    }

    public class MetadataLoadingOptions
    {
        /// <summary>Offline, the metadata is never read from the database.</summary>
        public bool OfflineMode { get; set; }
        public MetadataFilter MetadataFilter { get; } = new MetadataFilter();
    }

    /// <summary>A node of the object tree the editor shows (e.g. "Tables"), with the filter of what it holds.</summary>
    public class MetadataStructureItem
    {
        public string Caption { get; set; }
        public MetadataFilter MetadataFilter { get; } = new MetadataFilter();
    }

    /// <summary>The object tree the editor shows. It is built from the database when the editor reads it; Refresh drops what was read.</summary>
    public class MetadataStructure
    {
        private int _updating;

        public bool AllowChildAutoItems { get; set; } = true;
        public List<MetadataStructureItem> Items { get; } = new List<MetadataStructureItem>();
        internal List<MetadataItem> Loaded { get; private set; }

        /// <summary>Reads the database's objects that the loading filter lets through (set by the query builder).</summary>
        internal Func<List<MetadataItem>> Reader { get; set; }

        /// <summary>The tables and views under a node of the tree, by name, each with its fields; read from the database once after each Refresh.</summary>
        public List<MetadataItem> GetObjects(MetadataStructureItem node)
        {
            if (Loaded == null)
            {
                Loaded = Reader == null ? new List<MetadataItem>() : Reader();
            }
            return Loaded.Where(node.MetadataFilter.Allows).OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public void BeginUpdate()
        {
            _updating++;
        }

        public void EndUpdate()
        {
            _updating--;
        }

        public void Refresh()
        {
            if (_updating == 0)
            {
                Loaded = null;
            }
        }
    }

    public class BehaviorOptions
    {
        public bool ParsingErrorOnUnknownObjects { get; set; }
    }

    /// <summary>The SQL dialect of the built queries.</summary>
    public abstract class BaseSyntaxProvider
    {
    }

    public class MSSQLSyntaxProvider : BaseSyntaxProvider
    {
    }

    public class MSSQLCESyntaxProvider : BaseSyntaxProvider
    {
    }

    /// <summary>Where the metadata is read from: the tables and views of the connection's database (INFORMATION_SCHEMA) with their fields.</summary>
    public abstract class BaseMetadataProvider
    {
        public IDbConnection Connection { get; set; }

        /// <summary>The TABLE_TYPE the database gives its tables.</summary>
        protected abstract string TableType { get; }

        internal List<MetadataItem> ReadObjects()
        {
            var objects = new Dictionary<string, MetadataItem>(StringComparer.OrdinalIgnoreCase);
            bool wasClosed = Connection.State == ConnectionState.Closed;
            if (wasClosed)
            {
                Connection.Open();
            }
            try
            {
                using (IDbCommand command = Connection.CreateCommand())
                {
                    command.CommandText = "SELECT TABLE_NAME, TABLE_TYPE FROM INFORMATION_SCHEMA.TABLES";
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string type = Convert.ToString(reader[1]);
                            if (type == TableType || type == "VIEW")
                            {
                                string name = Convert.ToString(reader[0]);
                                objects[name] = new MetadataItem { Name = name, Type = type == "VIEW" ? MetadataType.View : MetadataType.Table };
                            }
                        }
                    }
                    command.CommandText = "SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS ORDER BY TABLE_NAME, ORDINAL_POSITION";
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            MetadataItem owner;
                            if (objects.TryGetValue(Convert.ToString(reader[0]), out owner))
                            {
                                owner.Items.Add(new MetadataItem { Name = Convert.ToString(reader[1]), Type = MetadataType.Field });
                            }
                        }
                    }
                }
            }
            finally
            {
                if (wasClosed)
                {
                    Connection.Close();
                }
            }
            return objects.Values.ToList();
        }
    }

    public class MSSQLMetadataProvider : BaseMetadataProvider
    {
        protected override string TableType => "BASE TABLE";
    }

    public class MSSQLCEMetadataProvider : BaseMetadataProvider
    {
        protected override string TableType => "TABLE";
    }

    /// <summary>The builder's log: errors go to the given writer, or to standard error without one.</summary>
    public class Logger
    {
        private readonly System.IO.TextWriter _writer;

        public Logger(System.IO.TextWriter writer)
        {
            _writer = writer;
        }

        public void Error(string message, object error)
        {
            (_writer ?? Console.Error).WriteLine(error == null ? message : message + " " + error);
        }
    }
}
