using Newtonsoft.Json;

namespace GARTATRO
{
    public static class JSONHelper
    {
        /// <summary>The value as a JSON literal (a string comes back quoted and escaped).</summary>
        public static string ToJSON(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
