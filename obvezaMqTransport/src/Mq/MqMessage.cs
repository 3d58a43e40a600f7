using System.Text;

namespace obveza.Mq
{
    /// <summary>
    /// Сообщение MQ: идентификатор, формат и данные.
    /// </summary>
    public class MqMessage
    {
        public byte[] Id { get; protected set; }
        public string Format { get; private set; }
        public byte[] Data { get; private set; }

        public MqMessage(string format, byte[] data)
            : this(null, format, data)
        {
        }

        public MqMessage(byte[] id, string format, byte[] data)
        {
            Id = id;
            Format = format;
            Data = data;
        }

        public MqMessageHeader getHeader()
        {
            return new MqMessageHeader(Id, Format, Data.Length);
        }

        /// <summary>
        /// Upper-case hex, two digits a byte, as SourceItem makes its Id: {0x0A, 0xFF} gives
        /// "0AFF".
        /// </summary>
        public static string GetIdHexString(byte[] id)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in id)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
