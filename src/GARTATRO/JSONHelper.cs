using Newtonsoft.Json;

namespace GARTATRO
{
    public static class JSONHelper
    {
        /// <summary>The value as a JSON literal (a string comes back quoted and escaped); callers also call it on a string.</summary>
        public static string ToJSON(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
