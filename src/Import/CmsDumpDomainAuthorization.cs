/*
 * Holds one authorization entry of a dumped domain, with typed roles from "Roles" and a list of
 * strings from the JSON key "ChildAuth".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using QuaraNo.Cms.Authentication;

namespace QuaraNo.Cms.Testing.Host.Import
{
    public class CmsDumpDomainAuthorization
    {
        [JsonProperty("Id", NullValueHandling = NullValueHandling.Ignore)]
        public uint? Id { get; set; }
        [JsonProperty("Label", NullValueHandling = NullValueHandling.Ignore)]
        public string? Label { get; set; }
        [JsonProperty("Roles", NullValueHandling = NullValueHandling.Ignore)]
        public List<CmsAuthorizationRoles>? Roles { get; set; }
        /// <summary>
        /// Items stay plain strings and are not resolved to other entries in this class.
        /// </summary>
        [JsonProperty("ChildAuth", NullValueHandling = NullValueHandling.Ignore)]
        public List<string>? Children { get; set; }
    }
}
