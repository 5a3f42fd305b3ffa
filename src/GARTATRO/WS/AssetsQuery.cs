using System.Collections.Generic;
using System.Data;
using GARTATRO.WS.Exclude;

namespace GARTATRO.WS
{
    /// <summary>The asset list's query as the filters, sorting and paging of a request build it (AssetActions.BuildAssetsQuery).</summary>
    public class AssetsQuery
    {
        public string SelectClause { get; set; }
        public string Joins { get; set; }
        public string WhereClause { get; set; }
        public string Order { get; set; }
        public List<IDbDataParameter> Parameters { get; set; }
        /// <summary>The answer to the page, which the list's count and rows are added to.</summary>
        public JsReturnObject ReturnObject { get; set; }
        /// <summary>The first row (0-based) and the number of rows of the requested page.</summary>
        public int Start { get; set; }
        public int Top { get; set; }
    }
}
