/*
 * Frames messages on a connected TcpClient's network stream. Each message is a four-byte
 * little-endian Int32 length followed by that many bytes. Strings travel as UTF-16LE bytes inside
 * the same kind of frame. CryptoServerProxy creates a new instance for each exchange over the same
 * connection, and RemoteAddress holds the host part of the peer's endpoint.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace obveza.Sign
{
    /// <summary>Поток обмена с клиентом</summary>
    public class NetworkClientStream
    {
        private readonly BinaryWriter _writer;
        private readonly BinaryReader _reader;

        public string RemoteAddress { get; private set; }

        /// <summary>
        /// The client must already be connected, because the stream and the remote endpoint are
        /// read here. The reader and writer are not disposed by this class, so the connection stays
        /// with the caller.
        /// </summary>
        public NetworkClientStream(TcpClient client)
        {
            NetworkStream client_stream = client.GetStream();

            this.RemoteAddress = extractHost(client.Client.RemoteEndPoint.ToString());

            this._reader = new BinaryReader(client_stream);
            this._writer = new BinaryWriter(client_stream);
        }

        private string extractHost(string client_endpoint)
        {
            const int hostPartLength = 2;

            var parts = client_endpoint.Split(new [] {':'});
            if (parts.Length != hostPartLength)
            {
                return client_endpoint;
            }

            return parts[0];
        }

        /// <summary>Отправить данные</summary>
        /// <param name="data">отправляемые данные</param>
        public void send(byte[] data)
        {
            // BinaryWriter writes the Int32 length in little-endian order, then the raw bytes
            // follow.
            _writer.Write(data.Length);
            _writer.Write(data, 0, data.Length);
        }

        /// <summary>Принять данные</summary>
        /// <returns>принятые данные (может вернуть пустой, но не "null" массив)</returns>
        public byte[] receive()
        {
            // A negative length throws InvalidDataException. A zero length returns an empty array
            // without reading further.
            int data_length = _reader.ReadInt32();

            if (data_length < 0)
            {
                throw new InvalidDataException("Получена недопустимая длина данных: " + data_length);
            }

            if (data_length == 0) return new byte[0];

            byte[] data = readBytes(data_length);

            return data;
        }

        // Читает данные частями, чтобы память выделялась по мере фактического поступления данных
        private byte[] readBytes(int count)
        {
            // Example: a 200000-byte frame is read in pieces of 81920, 81920 and 36160 bytes.
            // ReadBytes returns fewer bytes than requested only at end of stream, so the next call
            // then returns nothing and the method throws.
            const int chunkSize = 81920;

            using (MemoryStream buffer = new MemoryStream())
            {
                int remaining = count;
                while (remaining > 0)
                {
                    byte[] chunk = _reader.ReadBytes(Math.Min(remaining, chunkSize));
                    if (chunk.Length == 0)
                    {
                        // End of stream before the whole frame arrived means the frame is incomplete.
                        throw new EndOfStreamException("Соединение закрыто до получения всех данных");
                    }

                    buffer.Write(chunk, 0, chunk.Length);
                    remaining -= chunk.Length;
                }

                return buffer.ToArray();
            }
        }

        /// <summary>Отправить строку</summary>
        /// <param name="text">отправляемая строка</param>
        public void sendString(string text)
        {
            // Encoding.Unicode writes no byte-order mark, so "ok" becomes a 4-byte frame body.
            byte[] data = System.Text.Encoding.Unicode.GetBytes(text);
            send(data);
        }

        /// <summary>Принять строку</summary>
        /// <returns>принятая строка (может вернуть пустую строку, но не "Null")</returns>
        public string receiveString()
        {
            byte[] data = receive();

            string text = Encoding.Unicode.GetString(data);

            return text;
        }
    }
}
