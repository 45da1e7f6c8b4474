/*
 * Checks how CmsDumpDomain maps dump JSON whose keys differ from its property names. Type fills
 * LanguageCode, Label fills label, isPrimaryDns fills ForcePrimaryDns, ChildAuth fills Children,
 * an account's Roles fills Authorization, and a DNS entry's Label fills Dns. Enum values arrive as
 * plain numbers, and keys missing from the JSON stay null.
 */
using Newtonsoft.Json;
using QuaraNo.Cms.Testing.Host.Import;
using Xunit;

namespace QuaraNo.Cms.Testing.Host.Tests
{
    public class CmsDumpDomainTests
    {
        [Fact]
        public void Deserialize_FillsEachNamedKeyAndLeavesAbsentKeysNull()
        {
            // IsActive and the SMTP Default are left out on purpose, so the test can check that
            // they come back null.
            var json = @"{
                ""Type"": 2, ""Id"": 7, ""Label"": ""site"", ""Role"": 1, ""SiteOwner"": {}, ""isPrimaryDns"": true,
                ""Authorization"": [ { ""Id"": 3, ""Label"": ""editors"", ""Roles"": [ 1, 4 ], ""ChildAuth"": [ ""child"" ] } ],
                ""Accounts"": [ { ""Id"": 5, ""Email"": ""a@b.c"", ""Name"": ""Ann"", ""Roles"": [ ""editor"" ] } ],
                ""DNS"": [ { ""Id"": 6, ""Label"": ""www.example.test"", ""Default"": true } ],
                ""SMTP"": [ { ""Hostname"": ""mail.example.test"" } ]
            }";

            var domain = JsonConvert.DeserializeObject<CmsDumpDomain>(json);

            // The enums are compared as ints because the dump writes them as numbers, for example
            // Type 2 and Role 1.
            Assert.Equal(2, (int)domain.LanguageCode);
            Assert.Equal(7u, domain.Id);
            Assert.Equal("site", domain.label);
            Assert.Equal(1, (int)domain.Role);
            Assert.NotNull(domain.SiteOwner);
            Assert.True(domain.ForcePrimaryDns);
            // ConvertAll turns the role enums back into ints, so Roles [1, 4] must read as 1 and
            // 4.
            Assert.Equal(new[] { 1, 4 }, domain.Authorization[0].Roles.ConvertAll(r => (int)r));
            Assert.Equal(new[] { "child" }, domain.Authorization[0].Children);
            Assert.Equal(new[] { "editor" }, domain.Accounts[0].Authorization);
            // A null here means IsActive is a nullable type, so "absent" stays apart from false.
            Assert.Null(domain.Accounts[0].IsActive);
            Assert.Equal("www.example.test", domain.Dns[0].Dns);
            Assert.True(domain.Dns[0].Default);
            Assert.Equal("mail.example.test", domain.Smtp[0].Hostname);
            Assert.Null(domain.Smtp[0].Default);
        }
    }
}
