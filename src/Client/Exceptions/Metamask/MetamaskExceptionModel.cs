/*
 * Extends the base error model with a Data property that reads the "data" key as a nested error
 * with its own code and message.
 */
using Newtonsoft.Json;

namespace Client.Exceptions.Metamask
{
    public class MetamaskExceptionModel : MetamaskExceptionModelBase
    {
        [JsonProperty("data")]
        public MetamaskExceptionModelBase Data { get; set; }
    }
}
