/*
 * Builds and starts a generic host for TStartup on the in-memory TestServer, with the staging
 * environment, the given content root, JSON settings files, environment variables, and console,
 * debug and event-source logging. The two-argument constructor starts it at once. The
 * parameterless one leaves Host null until a subclass sets ContentPath and calls Construct, as
 * UnitTestHostContext does. Host then serves clients, request builders and service scopes, and
 * Dispose stops it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Builders;
using Xunit;

namespace QuaraNo.Cms.Testing.Host
{
    public class UnitTestWebHost<TStartup>: UnitTestWebHost, IDisposable where TStartup : CmsStartupBase
    {
        public virtual string Hostname { get; set; } = "localhost";

        public UnitTestWebHost()
        {

        }

        public UnitTestWebHost(string contentPath, string hostname)
        {
            this.ContentPath = contentPath;
            this.Hostname = hostname;
            this.Construct(ContentPath, Hostname);
        }

        /// <summary>
        /// Builds from the ContentPath property, so that must be set first. A failed start makes
        /// Wait throw, so the assertions after it only run for a host that started.
        /// </summary>
        protected virtual void Construct(string contentPath, string hostname)
        {
            var hostTask = CreateHostBuilder(ContentPath).StartAsync();

            Assert.NotNull(hostTask);
            hostTask.Wait();

            Assert.True(hostTask.IsCompletedSuccessfully);
            this.Host = hostTask.Result;
            Assert.NotEqual(TaskStatus.Faulted, hostTask.Status);
        }

        public virtual IHost Host { get; protected set; }

        public virtual string ContentPath { get; set; }

        public virtual HttpClient CreateClient()
        {
            return CreateClient(this.Hostname);
        }

        public virtual HttpClient CreateClient(string hostname)
        {
            var testClient = Host.GetTestClient();
            testClient.BaseAddress = new Uri("http://" + hostname);
            return testClient;
        }

        public virtual RequestBuilder CreateRequest(string path)
        {
            return Host.GetTestServer().CreateRequest(path);
        }

        protected virtual IHostBuilder CreateHostBuilder(string contentPath)
        {
            return new HostBuilder()
                .ConfigureWebHost(webHost => {
                    webHost
                        .UseTestServer()
                        .UseContentRoot(contentPath)
                        .UseEnvironment("staging")
                        .ConfigureAppConfiguration((hostingContext, config) => {
                            var env = hostingContext.HostingEnvironment;

                            // Both settings files are optional and read from the content root; the
                            // environment file, here appsettings.staging.json, and then
                            // environment variables override earlier values.
                            config
                                .SetBasePath(env.ContentRootPath)
                                .AddJsonFile("appsettings.json", true, true)
                                .AddJsonFile($"appsettings.{env.EnvironmentName}.json", true)
                                .AddEnvironmentVariables();
                        })
                        .ConfigureLogging((hostingContext, logging) => {
                            logging.AddConfiguration(hostingContext.Configuration.GetSection("Logging"));
                            logging.AddConsole();
                            logging.AddDebug();
                            logging.AddEventSourceLogger();
                        })
                        .UseStartup<TStartup>();
                })
                ;
        }

        /// <summary>
        /// Blocks until the host has stopped; a second call does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            Host?.StopAsync().GetAwaiter().GetResult();
            Host?.Dispose();
            Host = null;
        }

        /// <summary>
        /// The caller disposes the returned scope.
        /// </summary>
        public virtual IServiceScope CreateNewScope()
        {
            return Host.Services.CreateScope();
        }

        public virtual void SetContentPath(string path)
        {
            ContentPath = path;
        }
    }
}
