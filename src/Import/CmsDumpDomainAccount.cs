/*
 * Holds one account of a dumped domain; the list under the JSON key "Roles" lands in the property
 * named Authorization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace QuaraNo.Cms.Testing.Host.Import
{
    public class CmsDumpDomainAccount
    {
        [JsonProperty("Id", NullValueHandling = NullValueHandling.Ignore)]
        public uint? Id { get; set; }
        [JsonProperty("Email", NullValueHandling = NullValueHandling.Ignore)]
        public string? Email { get; set; }
        [JsonProperty("IsActive", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsActive { get; set; }
        [JsonProperty("Name", NullValueHandling = NullValueHandling.Ignore)]
        public string? Name { get; set; }
        /// <summary>
        /// Role names stay plain strings here, unlike the typed roles that
        /// CmsDumpDomainAuthorization reads.
        /// </summary>
        [JsonProperty("Roles", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? Authorization { get; set; }
    }
}
