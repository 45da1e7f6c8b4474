// Replacement for the maker's common IO library (QuaraNo.Common.IO), which is not served: the members
// that HttpWebHostClient.Download calls.
using System.IO;

namespace QuaraNo.Common.IO
{
    public static class PathHelpers
    {
        /// <summary>
        /// Creates a new empty temp file and returns its path.
        /// </summary>
        public static string GetTempFileName()
        {
            return Path.GetTempFileName();
        }
    }

    public static class StreamExtensions
    {
        public static void WriteStream(this Stream target, Stream source)
        {
            source.CopyTo(target);
        }
    }
}
