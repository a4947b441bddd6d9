using System;
using Newtonsoft.Json;

namespace zenteNix.Helpers
{
    /// <summary>
    /// JSON of the app (log data, setting values): Json.NET with its defaults (compact, dates as
    /// ISO 8601 keeping their kind, byte arrays as base64, JsonIgnore honoured).
    /// </summary>
    public static class NorsarixJsonConvert
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }

        public static object DeserializeObject(string value, Type type)
        {
            return JsonConvert.DeserializeObject(value, type);
        }
    }
}
