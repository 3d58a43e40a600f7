using System;
using System.Collections.Generic;

namespace obveza.Mq
{
    /// <summary>
    /// Соединение с менеджером очередей: просмотр, чтение, запись и удаление сообщений.
    /// </summary>
    public interface IMqConnection : IDisposable
    {
        bool Connected { get; }

        void check();

        void close();

        List<MqMessageHeader> getMessages();

        MqMessage getFirstMessage();

        MqMessage getMessage(MqMessageHeader header);

        /// <summary>
        /// Returns the MsgId given by the put, as upper-case hex.
        /// </summary>
        string putMessage(string format, byte[] data);

        void deleteMessage(MqMessageHeader header);
    }
}
