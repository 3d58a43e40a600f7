// Stand-in for the outside packing library RZN.PACKAGE (Packman and ZipUnzip.ZipFile): only the
// members the program calls, backed by System.IO.Compression. Packman's data is raw Deflate, so it
// round-trips within this program only, not with the original packed format.
using System.IO;
using System.IO.Compression;

namespace RZN.PACKAGE
{
    public static class Packman
    {
        public static byte[] PackMemory(byte[] data)
        {
            var packed = new MemoryStream();
            using (var deflate = new DeflateStream(packed, CompressionMode.Compress))
                deflate.Write(data, 0, data.Length);
            return packed.ToArray();
        }

        public static byte[] UnpackMemory(byte[] data)
        {
            var unpacked = new MemoryStream();
            using (var deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                deflate.CopyTo(unpacked);
            return unpacked.ToArray();
        }

        public static void PackFile(string srcFile, string dstFile)
        {
            using (var src = File.OpenRead(srcFile))
            using (var deflate = new DeflateStream(File.Create(dstFile), CompressionMode.Compress))
                src.CopyTo(deflate);
        }

        public static void UnpackFile(string srcFile, string dstFile)
        {
            using (var deflate = new DeflateStream(File.OpenRead(srcFile), CompressionMode.Decompress))
            using (var dst = File.Create(dstFile))
                deflate.CopyTo(dst);
        }
    }
}

namespace RZN.PACKAGE.ZipUnzip
{
    /// <summary>
    /// A new zip archive; each added file is stored under its own name.
    /// </summary>
    public class ZipFile
    {
        private readonly ZipArchive _archive;

        public ZipFile(string name)
        {
            _archive = System.IO.Compression.ZipFile.Open(name, ZipArchiveMode.Create);
        }

        public void AddFile(string file)
        {
            _archive.CreateEntryFromFile(file, Path.GetFileName(file));
        }

        public void Close()
        {
            _archive.Dispose();
        }
    }
}
