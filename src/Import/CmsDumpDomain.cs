/*
 * Describes one domain in a CMS dump, read and written as JSON through Newtonsoft.Json, with
 * nested lists of authorizations, accounts, DNS names and SMTP hosts held in the sibling dump
 * classes. Every property is nullable and marked to ignore nulls, so a key missing from the JSON
 * leaves its property null, and a null property is left out when serializing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Testing.Host.Import
{
    public class CmsDumpDomain
    {
        /// <summary>
        /// Bound to the JSON key "Type", so the culture value is read from that key, not from one
        /// named after the property.
        /// </summary>
        [JsonProperty("Type", NullValueHandling = NullValueHandling.Ignore)]
        public AvailableCultures? LanguageCode { get; set; }
        [JsonProperty("Authorization", NullValueHandling = NullValueHandling.Ignore)]
        public List<CmsDumpDomainAuthorization>? Authorization { get; set; }
        [JsonProperty("Accounts", NullValueHandling = NullValueHandling.Ignore)]
        public List<CmsDumpDomainAccount>? Accounts { get; set; }
        [JsonProperty("DNS", NullValueHandling = NullValueHandling.Ignore)]
        public List<CmsDumpDomainDns>? Dns { get; set; }
        [JsonProperty("Id", NullValueHandling = NullValueHandling.Ignore)]
        public uint? Id { get; set; }
        [JsonProperty("Label", NullValueHandling = NullValueHandling.Ignore)]
        public string? label { get; set; }
        [JsonProperty("Role", NullValueHandling = NullValueHandling.Ignore)]
        public DomainRole? Role { get; set; }
        [JsonProperty("SiteOwner", NullValueHandling = NullValueHandling.Ignore)]
        public SiteOwnerModel? SiteOwner { get; set; }
        [JsonProperty("SMTP", NullValueHandling = NullValueHandling.Ignore)]
        public List<CmsDumpDomainSmtp>? Smtp { get; set; }
        /// <summary>
        /// Filled from the JSON key "isPrimaryDns", so the property name does not match the key.
        /// </summary>
        [JsonProperty("isPrimaryDns", NullValueHandling = NullValueHandling.Ignore)]
        public bool? ForcePrimaryDns { get; set; }
    }
}
