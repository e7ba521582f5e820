/*
 * Holds an integer code and a message, read from the JSON keys "code" and "message".
 */
using Newtonsoft.Json;

namespace Client.Exceptions.Metamask
{
    public class Data
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
