/*
 * Shape for deserializing an error object with a code and message. The "data" key is kept as a raw
 * JToken, so nested data of any form can be inspected later.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Client.Exceptions.Metamask
{
    public class MetamaskExceptionModelBase
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("data")]
        public JToken DataNested { get; set; }
    }
}
