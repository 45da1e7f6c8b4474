/*
 * Defines a disposable test host that exposes the running IHost and its content path, and creates
 * HTTP clients, request builders and service scopes.
 */
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Net.Http;

namespace QuaraNo.Cms.Testing.Host;

public interface UnitTestWebHost : IDisposable
{
    IHost Host { get; }
    string ContentPath { get; }

    HttpClient CreateClient();

    RequestBuilder CreateRequest(string path);

    IServiceScope CreateNewScope();

}
