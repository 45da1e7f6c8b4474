// Stand-in for the CMS's role enum named by the site dump model; the dump gives its values as numbers.
namespace QuaraNo.Cms.Authentication
{
    public enum CmsAuthorizationRoles
    {
    }
}
