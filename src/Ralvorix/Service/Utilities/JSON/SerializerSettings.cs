/*
 * Holds shared Newtonsoft serializer settings named Aws, which leave null-valued properties out of
 * the written JSON.
 */
using Newtonsoft.Json;

namespace Ralvorix.Service.Utilities.JSON
{
    public static class SerializerSettings
    {
        public static readonly JsonSerializerSettings Aws = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
