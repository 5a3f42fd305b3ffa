// Stand-in for ActiveQueryBuilder.Core (a paid library that is not served): the metadata settings
// that the report editor's query builder is given, kept for the editor's later requests. Only the
// members the code calls; reading the tables and views comes with the editor requests that show them
// (EditReportActions, not in the build yet).
using System;
using System.Collections.Generic;
using System.Data;

namespace ActiveQueryBuilder.Core
{
    [Flags]
    public enum MetadataType
    {
        Database = 1,
        Schema = 2,
        Table = 4,
        View = 8
    }

    /// <summary>One database object (database, schema, table, view) with its children.</summary>
    public class MetadataItem
    {
        public MetadataType Type { get; set; }
        public bool Default { get; set; }
        public List<MetadataItem> Items { get; } = new List<MetadataItem>();
    }

    public delegate void ItemMetadataLoadedEventHandler(object sender, MetadataItem item, MetadataType loadTypes);

    /// <summary>The loaded objects; ItemMetadataLoaded is raised when an item's children have been read.</summary>
    public class MetadataContainer
    {
#pragma warning disable CS0067 // raised by the metadata reading that comes with the editor's requests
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
    }

    public class MetadataFilter : List<MetadataFilterItem>
    {
        public new MetadataFilterItem Add()
        {
            var item = new MetadataFilterItem();
            base.Add(item);
            return item;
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

    /// <summary>Where the metadata is read from.</summary>
    public abstract class BaseMetadataProvider
    {
        public IDbConnection Connection { get; set; }
    }

    public class MSSQLMetadataProvider : BaseMetadataProvider
    {
    }

    public class MSSQLCEMetadataProvider : BaseMetadataProvider
    {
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
