/*
 * Starts a test host for startup type T on localhost, with the content root taken from the
 * application base path five levels up and then into src/QuaraNo.Cms.Portal.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.PlatformAbstractions;
using QuaraNo.Cms.Builders;

namespace QuaraNo.Cms.Testing.Host
{
    public class UnitTestHostContext<T> : UnitTestWebHost<T>, IDisposable where T : CmsStartupBase
    {
        public UnitTestHostContext()
        {

            var path = PlatformServices.Default.Application.ApplicationBasePath;
            var finalPath = Path.GetFullPath(Path.Combine(path, "../../../../../src/QuaraNo.Cms.Portal"));
            ContentPath = finalPath;
            this.Hostname = "localhost";
            this.Construct(ContentPath, this.Hostname);
        }
    }
}
