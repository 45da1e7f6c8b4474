// Stand-in for the CMS's domain role enum named by the site dump model; the dump gives its values as numbers.
namespace QuaraNo.Cms.Common
{
    public enum DomainRole
    {
    }
}
