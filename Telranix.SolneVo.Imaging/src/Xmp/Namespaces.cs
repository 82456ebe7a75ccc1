/*
 * Holds the prefix strings that GetSchemaFromNamespace compares against when it picks the IPTC
 * schemas.
 */
namespace Telranix.SolneVo.Imaging.Xmp
{
    public class Namespaces
    {
        public const string Iptc4xmpCore = "Iptc4xmpCore";
        public const string Iptc4xmpExt = "http\\:\\/\\/iptc.org\\/std\\/Iptc4xmpExt\\/2008-02-29\\/";
    }
}
