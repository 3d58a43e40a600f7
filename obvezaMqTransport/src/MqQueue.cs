/*
 * Wraps one queue opened on an existing connection and drives it through native mqic.dll calls.
 * The constructor stores the name and connection handle and opens the queue at once, and the read,
 * delete and put methods each refuse to run unless that open succeeded. Reads use two MQGET calls:
 * the first passes a zero-length buffer so the reported data_length can size the buffer for the
 * second. getMessages returns only headers (id, format, length), which getMessage(header) and
 * deleteMessage use to address a message by its MsgId. Dispose or the finalizer closes the handle
 * at most once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using obveza.Mq;


namespace obveza.MqTransport
{
    /// <summary>
    /// Очередь MQ.
    /// </summary>
    internal class MqQueue : IDisposable
    {
        #region Константы и импорт функций

        /// <summary>
        /// Максимальный объем данных при просмотре сообщений в очереди.
        /// </summary>
        private const Int64 MAX_BROWSE_DATA_SIZE = 104857600; // 100 МБ
        /// <summary>
        /// Максимальное количество сообщений при просмотре, когда количество не указано.
        /// </summary>
        private const Int32 MAX_BROWSE_DEFAULT_QUANTITY = 50;

        /// <summary>
        /// Passed as the MQCLOSE options by Dispose.
        /// </summary>
        private const Int32 MQCO_NONE = 0;

        /// <summary>
        /// The open flags are distinct powers of two (1, 2, 8, 16, 32), so callers can OR them into
        /// the single options value given to the constructor.
        /// </summary>
        public const Int32 MQOO_INPUT_AS_Q_DEF = 1;
        public const Int32 MQOO_INPUT_SHARED = 2;
        public const Int32 MQOO_BROWSE = 8;
        public const Int32 MQOO_OUTPUT = 16;
        public const Int32 MQOO_INQUIRE = 32;

        /// <summary>
        /// Each native function returns nothing; handles, completion codes and reason codes come
        /// back only through the out parameters.
        /// </summary>
        [DllImport("mqic.dll", EntryPoint = "MQOPEN", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MQOPEN(Int32 connection_handle, [MarshalAs(UnmanagedType.Struct)] ref MqObjectDescriptor object_descriptor, Int32 options, out Int32 object_handle, out Int32 completion_code, out Int32 reason_code);
        [DllImport("mqic.dll", EntryPoint = "MQCLOSE", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MQCLOSE(Int32 connection_handle, ref Int32 object_handle, Int32 options, out Int32 completion_code, out Int32 reason_code);
        /// <summary>
        /// buffer_length tells the native side how many bytes it may write into buffer, while
        /// data_length receives the length of the message itself, which is how the zero-length
        /// probe learns the size.
        /// </summary>
        [DllImport("mqic.dll", EntryPoint = "MQGET", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MQGET(
            Int32 connection_handle,
            Int32 object_handle,
            [MarshalAs(UnmanagedType.Struct)] ref MqMessageDescriptor message_descriptor,
            [MarshalAs(UnmanagedType.Struct)] ref MqGetMessageOptions get_message_options,
            Int32 buffer_length,
            Byte[] buffer,
            out Int32 data_length,
            out Int32 completion_code,
            out Int32 reason_code);
        /// <summary>
        /// The message body is sent from the byte array, with buffer_length giving how many bytes
        /// of it to send.
        /// </summary>
        [DllImport("mqic.dll", EntryPoint = "MQPUT", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void MQPUT(
            Int32 connection_handle,
            Int32 object_handle,
            [MarshalAs(UnmanagedType.Struct)] ref MqMessageDescriptor message_descriptor,
            [MarshalAs(UnmanagedType.Struct)] ref MqPutMessageOptions put_message_options,
            Int32 buffer_length,
            Byte[] buffer,
            out Int32 completion_code,
            out Int32 reason_code);
        #endregion

        #region Свойства

        /// <summary>
        /// Имя открытой очереди.
        /// </summary>
        public String QueueName { get; protected set; }
        /// <summary>
        /// Дескриптор открытой очереди.
        /// </summary>
        public Int32 QueueHandle { get; protected set; } = -1;

        #endregion

        /// <summary>
        /// Cleared at the start of open and set only after MQOPEN succeeds, so a failed open leaves
        /// every read, delete and put method throwing.
        /// </summary>
        private Boolean Opened;
        /// <summary>
        /// Дескриптор подключения к диспетчеру очередей.
        /// </summary>
        private readonly Int32 ConnectionHandle;

        /// <summary>
        /// If open throws here, QueueHandle is still -1, so when the finalizer later runs
        /// Dispose(false) it skips MQCLOSE.
        /// </summary>
        public MqQueue(Int32 connection_handle, String queue_name, Int32 options)
        {
            QueueName = queue_name;

            ConnectionHandle = connection_handle;
            // Must come after both assignments above, because open reads QueueName and
            // ConnectionHandle.
            open(options);
        }

        /// <summary>
        /// Открыть очередь.
        /// </summary>
        /// <param name="options">Опции MQOPEN.</param>
        public void open(Int32 options)
        {
            Int32 queue_handle = -1;
            Opened = false;

            MqObjectDescriptor object_descriptor = MqObjectDescriptor.makeDefault();
            // Only the object name is changed from the defaults; everything else in the descriptor
            // comes from makeDefault.
            object_descriptor.ObjectName = QueueName;

            Int32 completion_code;
            Int32 reason_code;

            MQOPEN(ConnectionHandle, ref object_descriptor, options, out queue_handle, out completion_code, out reason_code);
            MqResult result = new MqResult(completion_code, reason_code);
            // MqResult decides success; on failure the reason code is put into the exception text
            // and the result travels with the exception.
            if (!result.Successful)
            {
                throw new MqException("The open queue " + QueueName + " reason code is : " + result.ReasonCode.ToString(), result);
            }

            // The handle is stored only on success, so QueueHandle stays -1 whenever no open has
            // succeeded.
            QueueHandle = queue_handle;
            Opened = true;
        }

        /// <summary>
        /// Просмотреть заголовки сообщений очереди.
        /// </summary>
        /// <param name="max_messages_count">Максимальное количество сообщений для получения.</param>
        /// <returns>Список заголовков.</returns>
        public List<MqMessageHeader> getMessages(Int32 max_messages_count = MAX_BROWSE_DEFAULT_QUANTITY)
        {
            if (!Opened)
            {
                throw new MqException("The queue " + QueueName + " is not opened");
            }

            // An empty array with length 0 is what the probing MQGET receives; the array is
            // replaced by a correctly sized one before each second call.
            Byte[] data_buffer = new Byte[0];
            List<MqMessageHeader> messages = new List<MqMessageHeader>();
            MqGetMessageOptions get_message_options = MqGetMessageOptions.makeDefault();
            get_message_options.Options = MQOO_OUTPUT;

            Int64 total_data_length = 0;
            // The size cap is checked only before each message, so the total can pass it: with
            // messages of 60 MB and 50 MB the loop reads both (0 → 60 → 110 MB) and stops only
            // after that.
            for (Int32 i = 0; (i < max_messages_count) && (total_data_length < MAX_BROWSE_DATA_SIZE); i++)
            {
                Int32 completion_code;
                Int32 reason_code;

                MqMessageDescriptor message_descriptor = MqMessageDescriptor.makeDefault();
                // A fresh descriptor per message, so fields filled in by the previous MQGET do not
                // carry over into the next call.
                message_descriptor.Version = MqMessageDescriptor.MQMD_VERSION_2;

                Int32 data_length = 0;

                // Zero-length probe: no data is copied, but data_length reports the size needed
                // for the next call.
                MQGET(ConnectionHandle, QueueHandle, ref message_descriptor, ref get_message_options, 0, data_buffer, out data_length, out completion_code, out reason_code);

                // A completion code of 2 from either call ends the loop without throwing;
                // reason_code is not examined and the headers gathered so far are returned.
                if (completion_code == 2)
                {
                    break;
                }

                // The buffer is sized exactly to the length reported by the probe.
                data_buffer = new Byte[data_length];
                MQGET(ConnectionHandle, QueueHandle, ref message_descriptor, ref get_message_options, data_length, data_buffer, out data_length, out completion_code, out reason_code);

                if (completion_code == 2)
                {
                    break;
                }

                // Only the header is kept and the data is discarded; data_length is recorded so
                // getMessage(header) can allocate an exact buffer without probing.
                MqMessageHeader message = new MqMessageHeader(message_descriptor.MsgId, message_descriptor.Format, data_length);
                messages.Add(message);

                get_message_options.Options = MQOO_INQUIRE;
                // Int64 accumulation keeps the running total from overflowing long before the 100
                // MB cap is reached.
                total_data_length = total_data_length + data_length;
            }

            return messages;
        }

        /// <summary>
        /// Получить сообщение из очереди.
        /// </summary>
        public MqMessage getMessage()
        {
            if (!Opened)
            {
                throw new MqException("The queue " + QueueName + " is not opened");
            }

            MqGetMessageOptions get_message_options = MqGetMessageOptions.makeDefault();
            get_message_options.Options = MQOO_OUTPUT;

            MqMessageDescriptor message_descriptor = MqMessageDescriptor.makeDefault();
            message_descriptor.Version = MqMessageDescriptor.MQMD_VERSION_2;

            Byte[] data_buffer = new Byte[0];
            Int32 data_length;

            Int32 completion_code;
            Int32 reason_code;

            // Zero-length probe as in getMessages; its data_length sizes the buffer for the real
            // read.
            MQGET(ConnectionHandle, QueueHandle, ref message_descriptor, ref get_message_options, 0, data_buffer, out data_length, out completion_code, out reason_code);
            // A code of 2 on the probe returns null, while a code of 2 on the second call throws,
            // so null means no message was read at all.
            if (completion_code != 2)
            {
                data_buffer = new Byte[data_length];
                MQGET(ConnectionHandle, QueueHandle, ref message_descriptor, ref get_message_options, data_length, data_buffer, out data_length, out completion_code, out reason_code);
                if (completion_code == 2)
                {
                    MqResult mqResult = new MqResult(completion_code, reason_code);
                    throw new MqException("Get message: the reason code is : " + reason_code.ToString(), mqResult);
                }

                // убираем RFH2
                if (MqRfh2Record.IsRfhRecord(data_buffer))
                {
                    // The payload is replaced by the bytes after the RFH2 header; if the header's
                    // length field is below 36 or longer than the buffer, RfhRecordParseException
                    // propagates out of this method.
                    data_buffer = MqRfh2Record.GetRfhData(data_buffer);
                }

                // MsgId and Format come from the descriptor as the native call filled it in.
                MqMessage message = new MqMessage(message_descriptor.MsgId, message_descriptor.Format, data_buffer);
                return message;
            }
            else
            {
                return null;
            }           
        }

        /// <summary>
        /// Получить сообщение из очереди.
        /// </summary>
        public MqMessage getMessage(MqMessageHeader message_header)
        {
            if (!Opened)
            {
                throw new MqException("The queue " + QueueName + " is not opened");
            }

            MqGetMessageOptions get_message_options = MqGetMessageOptions.makeDefault();
            get_message_options.Options = MQOO_OUTPUT;

            MqMessageDescriptor message_descriptor = MqMessageDescriptor.makeDefault();
            message_descriptor.Version = MqMessageDescriptor.MQMD_VERSION_2;
            // The descriptor carries the header's MsgId into MQGET.
            message_descriptor.MsgId = message_header.MessageId;

            // There is no probe here; a single call relies on the length recorded by getMessages
            // for this header.
            Byte[] data_buffer = new Byte[message_header.DataLength];
            Int32 data_length = message_header.DataLength;

            Int32 completion_code;
            Int32 reason_code;
            MQGET(ConnectionHandle, QueueHandle, ref message_descriptor, ref get_message_options, data_length, data_buffer, out data_length, out completion_code, out reason_code);
            MqResult result = new MqResult(completion_code, reason_code);
            // Only completion code 2 throws; any other code goes on to build the message.
            if (completion_code == 2)
            {
                throw new MqException("Get message: the reason code is : " + reason_code.ToString(), result);
            }

            // убираем RFH2
            if (MqRfh2Record.IsRfhRecord(data_buffer))
            {
                data_buffer = MqRfh2Record.GetRfhData(data_buffer);
            }

            // Id and format are taken from the header passed in, not from the descriptor returned
            // by the call.
            MqMessage message = new MqMessage(message_header.MessageId, message_header.Format, data_buffer);
            return message;
        }

        /// <summary>
        /// Удалить сообщение из очереди.
        /// </summary>
        public void deleteMessage(MqMessageHeader message_header)
        {
            if (!Opened)
            {
                throw new MqException("The queue " + QueueName + " is not opened");
            }

            MqGetMessageOptions get_message_options = MqGetMessageOptions.makeDefault();
            get_message_options.Options = 64;

            MqMessageDescriptor message_descriptor = MqMessageDescriptor.makeDefault();
            message_descriptor.Version = MqMessageDescriptor.MQMD_VERSION_2;
            message_descriptor.MsgId = message_header.MessageId;

            Int32 completion_code;
            Int32 reason_code;
            // No buffer is supplied, so no data is received; only the outcome of the call matters,
            // and the reported length is discarded.
            MQGET(ConnectionHandle, QueueHandle, ref message_descriptor, ref get_message_options, 0, null, out Int32 data_length, out completion_code, out reason_code);

            MqResult result = new MqResult(completion_code, reason_code);
            // Any completion code other than 2 is forced to success, overriding MqResult's own
            // verdict, so for example code 1 does not throw.
            if (result.CompletionCode != 2)
            {
                result.Successful = true;
            }

            if (!result.Successful)
            {
                throw new MqException("Delete message: the reason code is : " + result.ReasonCode, result);
            }
        }

        /// <summary>
        /// Поместить сообщение в очередь.
        /// </summary>
        public void putMessage(String reply_queue_name, String reply_qmgr_name, Int32 report_kind, MqMessage message)
        {
            if (!Opened)
            {
                throw new MqException("The queue " + QueueName + " is not opened");
            }

            MqPutMessageOptions put_message_options = MqPutMessageOptions.makeDefault();
            // Replaces the MQPMO_NONE value set by makeDefault.
            put_message_options.Options = MqPutMessageOptions.MQPMO_NO_SYNCPOINT;

            MqMessageDescriptor message_descriptor = MqMessageDescriptor.makeDefault();

            message_descriptor.Version = MqMessageDescriptor.MQMD_VERSION_2;
            message_descriptor.ReplyToQ = reply_queue_name;
            message_descriptor.ReplyToQMgr = reply_qmgr_name;
            message_descriptor.MsgFlags = 1;
            // The caller's report value goes into the descriptor unchanged.
            message_descriptor.Report = report_kind;

            // Left-aligns the format in a field of at least 8 characters, so "XML" becomes "XML
            // "; longer strings are not cut here.
            message_descriptor.Format = string.Format("{0,-8}", message.Format);

            Int32 completion_code;
            Int32 reason_code;

            // The length sent is the whole Data array, so message.Data must be non-null.
            MQPUT(ConnectionHandle, QueueHandle, ref message_descriptor, ref put_message_options, message.Data.Length, message.Data, out completion_code, out reason_code);

            MqResult result = new MqResult(completion_code, reason_code);
            if (!result.Successful)
            {
                throw new MqException("Put message: the reason code is : " + result.ReasonCode.ToString(), result);
            }

            // Because the descriptor is passed by ref, after MQPUT it holds the MsgId the native
            // call wrote back; only ObvezaMqMessage instances receive it.
            if (message is ObvezaMqMessage k_message)
            {
                k_message.setId(message_descriptor.MsgId);
            }
        }

        #region Деструктор

        /// <summary>
        /// Для определения избыточных вызовов
        /// </summary>
        private Boolean disposedValue;

        /// <summary>
        /// В данной реализации метода Dispose высвобождаются управляемые и неуправляемые ресурсы.
        /// </summary>
        /// <param name="disposing">True - управляемые и неуправляемые ресурсы, false - только неуправляемые ресурсы.</param>
        protected virtual void Dispose(Boolean disposing)
        {
            // The flag makes repeated Dispose calls, or a finalizer run after Dispose, do nothing.
            if (!disposedValue)
            {
                // -1 is the value for no successful open, so MQCLOSE runs only for a handle that
                // MQOPEN returned.
                if (QueueHandle != -1)
                {
                    Int32 options = MQCO_NONE;
                    // A property cannot be passed by ref, so the handle goes through a local and
                    // is written back after MQCLOSE updates it.
                    Int32 queue_handle = QueueHandle;
                    MQCLOSE(ConnectionHandle, ref queue_handle, options, out Int32 completion_code, out Int32 reason_code);
                    QueueHandle = queue_handle;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Метод завершения.
        /// </summary>
        ~MqQueue()
        {
            // Dispose(false) also closes the handle, since Dispose(bool) does not branch on its
            // argument.
            Dispose(false);
        }

        /// <summary>
        /// В данной реализации метода Dispose очищаются управляемые и неуправляемые ресурсы.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running after an explicit Dispose has already closed the
            // queue.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
