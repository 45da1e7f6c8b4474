// Stand-in for the CMS's site owner model named by the site dump model; no member of it is used.
namespace QuaraNo.Cms.Common
{
    public class SiteOwnerModel
    {
    }
}
