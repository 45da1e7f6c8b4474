/*
 * Checks UnitTestWebHost's setup and shutdown and the settings that UnitTestHostContext starts
 * from. ReadSetting reads configuration through a new service scope, so the same helper works on
 * both.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace QuaraNo.Cms.Testing.Host.Tests
{
    public class UnitTestWebHostTests
    {
        private static string ReadSetting(UnitTestWebHost host, string key)
        {
            using (var scope = host.CreateNewScope())
            {
                return scope.ServiceProvider.GetRequiredService<IConfiguration>()[key];
            }
        }

        [Fact]
        public async Task Host_ReadsBothSettingsFilesOfItsContentPath_AndStopsOnDispose()
        {
            // The test expects both appsettings.json and appsettings.staging.json from the content
            // path to be read.
            var contentPath = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(contentPath, "appsettings.json"), "{ \"Plain\": \"json\" }");
            File.WriteAllText(Path.Combine(contentPath, "appsettings.staging.json"), "{ \"Staged\": \"staging\" }");
            try
            {
                var host = new UnitTestWebHost<TestStartup>(contentPath, "localhost");
                Assert.Equal("json", ReadSetting(host, "Plain"));
                Assert.Equal("staging", ReadSetting(host, "Staged"));
                // The default JSON output writes property names in camel case, hence "path".
                Assert.Contains("\"path\":\"/json\"", await host.CreateClient().GetStringAsync("/json"));

                // After Dispose, Host is null, and a second Dispose must not throw.
                host.Dispose();
                Assert.Null(host.Host);
                host.Dispose();
            }
            finally
            {
                Directory.Delete(contentPath, true);
            }
        }

        [Fact]
        public void HostContext_StartsOnThePortalSettings()
        {
            using (var context = new UnitTestHostContext<TestStartup>())
            {
                // Built with no arguments, the context takes src/QuaraNo.Cms.Portal as its content
                // path, and the settings there set the default log level to Warning.
                Assert.EndsWith(Path.Combine("src", "QuaraNo.Cms.Portal"), context.ContentPath);
                Assert.Equal("Warning", ReadSetting(context, "Logging:LogLevel:Default"));
            }
        }
    }
}
