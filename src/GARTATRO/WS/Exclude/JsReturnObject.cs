using System.Collections.Generic;
using Newtonsoft.Json;

namespace GARTATRO.WS.Exclude
{
    /// <summary>The answer the pages' actions write to the browser as JSON.</summary>
    public class JsReturnObject
    {
        public bool Error { get; set; }
        public string Emsg { get; set; } = "";
        public string ErrorType { get; set; }
        public string Action { get; set; }
        public List<string[]> AddedRows { get; } = new List<string[]>();
        /// <summary>The column headers of the rows a report's grid gets.</summary>
        public List<string> Columns { get; } = new List<string>();
        public Dictionary<string, object> ReturnValues { get; set; } = new Dictionary<string, object>();
        public object ReturnValue { get; set; }
        /// <summary>The object an edit hands back to the page (an edited performance target).</summary>
        public object ReturnObject { get; set; }

        public string GetJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
