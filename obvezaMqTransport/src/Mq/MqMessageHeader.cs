/*
 * Describes a queued message without its body: its id, format and data length in bytes, as
 * MqMessage.getHeader builds it from a whole message.
 */
namespace obveza.Mq
{
    /// <summary>
    /// Заголовок сообщения в очереди.
    /// </summary>
    public class MqMessageHeader
    {
        public byte[] MessageId { get; private set; }
        public string Format { get; private set; }
        public int DataLength { get; private set; }

        public MqMessageHeader(byte[] message_id, string format, int data_length)
        {
            MessageId = message_id;
            Format = format;
            DataLength = data_length;
        }
    }
}
