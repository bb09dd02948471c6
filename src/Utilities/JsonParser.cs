/*
 * Wraps a JSON string and parses it with Newtonsoft into an untyped token tree; subclasses may
 * fill Json first through the protected setter and constructor.
 */
using Newtonsoft.Json;

namespace ScribeAssistEntitlementManagement.Utilities
{
    public class JsonParser
    {
        public string Json { get; protected set; }
        protected JsonParser()
        {

        }

        public JsonParser(string json)
        {
            this.Json = json;
        }

        /// <summary>
        /// JSON文字列をパースする
        /// </summary>
        /// <returns>Json Object</returns>
        public virtual object Parse()
        {
            return JsonConvert.DeserializeObject(this.Json);
        }
    }
}
