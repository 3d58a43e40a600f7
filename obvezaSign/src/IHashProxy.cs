/*
 * Declares hashing of a byte array, a file, or a stream.
 */
using System.IO;

namespace obveza.Sign
{
    public interface IHashProxy
    {
        byte[] HashMem(byte[] data);

        byte[] HashFile(string filename);

        byte[] HashStream(Stream hashed_stream);
    }
}
