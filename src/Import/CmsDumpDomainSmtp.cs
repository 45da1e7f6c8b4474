/*
 * Holds one SMTP host of a dumped domain with an id, a hostname and a Default flag, each left null
 * when its JSON key is missing.
 */
using Newtonsoft.Json;

namespace QuaraNo.Cms.Testing.Host.Import
{
    public class CmsDumpDomainSmtp
    {
        [JsonProperty("Id", NullValueHandling = NullValueHandling.Ignore)]
        public uint? Id { get; set; }
        [JsonProperty("Hostname", NullValueHandling = NullValueHandling.Ignore)]
        public string? Hostname { get; set; }
        [JsonProperty("Default", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Default { get; set; }
    }
}
