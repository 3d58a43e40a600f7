/*
 * Reads and writes the 32-byte hash header that guards the .hash files. The first 32 bytes hold
 * HashProxy.HashStream of the stream, read from offset 32.
 */
using System.IO;
using obveza.Logs.Properties;
using obveza.Sign;
using obveza.Tools;

namespace obveza.Logs
{
    public static class LogHashes
    {
        public static bool checkHash(string file)
        {
            try
            {
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    checkHash(fs);
                }
                return true;
            }
            catch
            {
                // Any exception, including a missing or unreadable file, is reported as false.
                return false;
            }
        }

        public static void checkHash(FileStream fs)
        {
            fs.Seek(0, SeekOrigin.Begin);
            var hash0 = new byte[32];
            // A file shorter than 32 bytes cannot hold a header and is rejected before hashing.
            if (fs.Read(hash0, 0, hash0.Length) != 32)
            {
                throw new FileLogException(string.Format(Resource.obvezaLogWrongHASHLengthException, fs.Name));
            }
            var hash1 = HashProxy.HashStream(fs);
            if (!HashProxy.CompareHash(hash0, hash1))
            {
                throw new FileLogException(string.Format(Resource.obvezaLogPrtclDescrFileDamagedException, fs.Name));
            }
        }

        internal static void setStreamHash(FileStream fs)
        {
            // On a file shorter than 32 bytes, such as a new empty one, the hash is taken from the
            // current position, and writing it creates the header.
            if (fs.Length >= 32)
            {
                fs.Seek(32, SeekOrigin.Begin);
            }
            var hash = HashProxy.HashStream(fs);
            fs.Seek(0, SeekOrigin.Begin);
            fs.Write(hash, 0, hash.Length);
        }
        
        internal static void checkStreamHash(FileStream fs)
        {
            // The caller's position is saved and restored, because checkHash leaves the stream
            // wherever hashing ended.
            var p = fs.Position;
            checkHash(fs);
            fs.Seek(p, SeekOrigin.Begin);
        }
    }
}
