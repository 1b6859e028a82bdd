/*
 * Newtonsoft.Json wrapper whose two methods never throw. On bad JSON Parse returns default(T),
 * which is null for reference types, and Stringify returns null if serialization fails.
 */
using Newtonsoft.Json;

namespace Elysium.JalsatoRemote.Client
{
    public class Parser<T>
    {
        public T Parse(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {
                return default(T);
            }
        }

        public string Stringify(T t)
        {
            try
            {
                return JsonConvert.SerializeObject(t);
            }
            catch
            {
                return null;
            }
        }
    }
}
