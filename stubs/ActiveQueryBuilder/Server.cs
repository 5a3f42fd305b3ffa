// Stand-in for ActiveQueryBuilder.Web.Server (a paid library that is not served): the report
// editor's server-side query builder, kept per id (one per user) for later requests.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ActiveQueryBuilder.Core;

namespace ActiveQueryBuilder.Web.Server
{
    public class QueryBuilder
    {
        public QueryBuilder(string id)
        {
            Id = id;
            MetadataStructure.Reader = ReadMetadata;
        }

        public string Id { get; }
        public string SQL { get; set; } = "";
        public BaseSyntaxProvider SyntaxProvider { get; set; }
        public BaseMetadataProvider MetadataProvider { get; set; }
        public MetadataContainer MetadataContainer { get; } = new MetadataContainer();
        public MetadataLoadingOptions MetadataLoadingOptions { get; } = new MetadataLoadingOptions();
        public BehaviorOptions BehaviorOptions { get; } = new BehaviorOptions();
        public MetadataStructure MetadataStructure { get; } = new MetadataStructure();

        /// <summary>The database's tables and views that the loading filter lets through; none offline or without a provider.</summary>
        private List<MetadataItem> ReadMetadata()
        {
            if (MetadataLoadingOptions.OfflineMode || MetadataProvider?.Connection == null)
            {
                return new List<MetadataItem>();
            }
            return MetadataProvider.ReadObjects().Where(MetadataLoadingOptions.MetadataFilter.Allows).ToList();
        }
    }

    public static class QueryBuilderStore
    {
        private static readonly ConcurrentDictionary<string, QueryBuilder> Builders = new ConcurrentDictionary<string, QueryBuilder>();

        /// <summary>The builder stored under the id; null when there is none.</summary>
        public static QueryBuilder Get(string id)
        {
            QueryBuilder builder;
            return Builders.TryGetValue(id, out builder) ? builder : null;
        }

        /// <summary>A new builder, stored under the id in place of any earlier one.</summary>
        public static QueryBuilder Create(string id)
        {
            return Builders[id] = new QueryBuilder(id);
        }
    }
}
