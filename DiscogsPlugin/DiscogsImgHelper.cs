/*
 * Pairs an integer size with a source URL string, without any validation.
 */
namespace DiscogsPlugin
{
    public class DiscogsImgHelper
    {
        public int Size { get; set; }
        public string SourceURL { get; set; }
    }
}
