using System.IO;
using obveza.Vcpia2;

namespace obveza.Sign
{
    /// <summary>
    /// Вычисляет хеш в соответствии с ГОСТ по указанному алгоритму.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public static class HashProxy
    {
        /// <summary>
        /// Длина хеша в байтах.
        /// </summary>
        public const int HASHLEN = 32;

        /// <summary>
        /// Created together with the type, so the crypto library is initialized on first use of
        /// HashProxy. Every call goes through this one instance.
        /// </summary>
        private static IHashProxy _proxyInstance = new HashProxySignature();

        /// <summary>
        /// Вычисляет хэш от данных, хранящихся в массиве байт
        /// </summary>
        /// <param name="data">данные, для которых вычисляется хэш</param>
        /// <returns>вычисленный хэш от данных длиной HASHLEN</returns>
        public static byte[] HashMem(byte[] data)
            => _proxyInstance.HashMem(data);

        /// <summary>
        /// Вычисляет хэш от данных, хранящихся в файле
        /// </summary>
        /// <param name="filename">имя файла, хэш которого вычисляется</param>
        /// <returns>вычисленный хэш байт данных в файле длиной HASHLEN</returns>
        public static byte[] HashFile(string filename)
            => _proxyInstance.HashFile(filename);

        public static byte[] HashStream(Stream hashed_stream)
            => _proxyInstance.HashStream(hashed_stream);

        /// <summary>
        /// Сравнивает два хэша.
        /// </summary>
        /// <param name="h1">Первый сравниваемый хэш.</param>
        /// <param name="h2">Второй сравниваемый хэш.</param>
        /// <returns>
        ///     <para>true - если хэши эквиваленты</para>
        ///     <para>false - если хэши разные либо хотя бы один из них имеет значение null, либо их длины не совпадают.</para>
        /// </returns>
        public static bool CompareHash(byte[] h1, byte[] h2)
        {
            // Two nulls compare as different, while two empty arrays compare as equal.
            if (h1 == null || h2 == null)
            {
                return false;
            }

            if (h1.Length != h2.Length)
            {
                return false;
            }

            for (int i = 0, len = h1.Length; i < len; i++)
            {
                if (h1[i] != h2[i]) return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Заглушка против использования в линуксе.
    /// </summary>
    public class HashProxyLinux : IHashProxy
    {
        /// <summary>
        /// 32 ASCII bytes, matching HASHLEN. The same bytes are returned for every input, so any
        /// two hashes from this class compare equal.
        /// </summary>
        private static readonly byte[] _dummyHash = System.Text.Encoding.ASCII.GetBytes("-012345678901234567890123456789-");

        public byte[] HashMem(byte[] data) => _dummyHash;

        public byte[] HashFile(string filename) => _dummyHash;

        public byte[] HashStream(Stream hashed_stream) => _dummyHash;
    }

    public class HashProxySignature : IHashProxy
    {
        private static readonly string AlgorithmOID = "1.2.643.7.1.1.2.2";
        /// <summary>
        /// One hash context is shared by all calls on this instance, and _signatureLock serializes
        /// its use.
        /// </summary>
        private readonly StreamHashCtx _hashContext = new StreamHashCtx(AlgorithmOID);
        private readonly VcertObject _vCertObjectReference = new VcertObject();
        private readonly object _signatureLock = new object();

        internal HashProxySignature()
        {
            _vCertObjectReference.InitMinimal();
        }

        /// <summary>
        /// Releases the library on finalization. There is no Dispose, so release waits for the
        /// garbage collector.
        /// </summary>
        ~HashProxySignature()
        {
            _vCertObjectReference.UnInitialize();
        }

        public byte[] HashMem(byte[] data)
        {
            lock (_signatureLock)
            {
                return _vCertObjectReference.StreamHashMem(_hashContext, data, true);
            }
        }

        public byte[] HashFile(string filename)
        {
            lock (_signatureLock)
            {
                // The file variant takes the algorithm OID rather than the shared context.
                return _vCertObjectReference.StreamHashFile(AlgorithmOID, filename);
            }
        }

        public byte[] HashStream(Stream hashed_stream)
        {
            if (hashed_stream == null)
            {
                throw new System.ArgumentNullException(nameof(hashed_stream));
            }
            if (!hashed_stream.CanRead)
            {
                throw new System.ArgumentException(Properties.Resource.obvezaSignStreamMustBeReadable, nameof(hashed_stream));
            }

            // Hashes from the current position to the end, not the whole stream.
            long length = hashed_stream.Length - hashed_stream.Position;

            // Возникла нужда вычислить хеш от пустого потока
            if (length == 0)
            {
                // An empty remainder is hashed as one zero byte: Read returns nothing, so the
                // 1-byte buffer stays 0.
                length = 1;
            }

            byte[] input = new byte[length];

            int offset = 0;
            int read;
            while (offset < length && (read = hashed_stream.Read(input, offset, (int)length - offset)) > 0)
            {
                offset += read;
            }

            lock (_signatureLock)
            {
                return _vCertObjectReference.StreamHashMem(_hashContext, input, true);
            }
        }
    }
}
