// Stand-in for the CMS's culture enum named by the site dump model; the dump gives its values as numbers.
namespace QuaraNo.Cms.Common
{
    public enum AvailableCultures
    {
    }
}
