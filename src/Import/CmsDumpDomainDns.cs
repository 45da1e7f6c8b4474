/*
 * Holds one DNS entry of a dumped domain; its name comes from the JSON key "Label" and lands in
 * the property Dns.
 */
using Newtonsoft.Json;

namespace QuaraNo.Cms.Testing.Host.Import
{
    public class CmsDumpDomainDns
    {
        [JsonProperty("Id", NullValueHandling = NullValueHandling.Ignore)]
        public uint? Id { get; set; }
        [JsonProperty("Label", NullValueHandling = NullValueHandling.Ignore)]
        public string? Dns { get; set; }
        [JsonProperty("Default", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Default { get; set; }
    }
}
