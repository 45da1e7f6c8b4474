// Stand-in for the CMS's startup base class: the CMS is the host program and is not served here.
// Its own startup is handed in by the library's caller; this holds only what UseStartup needs.
using Microsoft.AspNetCore.Builder;

namespace QuaraNo.Cms.Builders
{
    public abstract class CmsStartupBase
    {
        public abstract void Configure(IApplicationBuilder app);
    }
}
