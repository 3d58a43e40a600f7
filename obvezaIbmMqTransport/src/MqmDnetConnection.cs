/*
 * Implements IMqConnection over the IBM MQ .NET client. The constructor opens a queue manager
 * connection through MqManagerFactory. Later calls browse, read, put and remove messages on the
 * input and output queues named in MqConnectionParameters. Each operation checks Connected, opens
 * its queue for that call alone and closes it in finally. Each turns MQException into MqException
 * carrying the completion and reason codes. After a failed get, put or close the manager reference
 * is set to null, so later calls fail with "not established" until open runs again.
 */
using IBM.WMQ;
using obveza.Mq;
using System;
using System.Collections;
using System.Collections.Generic;

namespace obveza.IbmMqTransport
{
    public class MqmDnetConnection : IMqConnection, IDisposable
    {
        private MQQueueManager QueueManager = null;

        private MqConnectionParameters Parameters;

        /// <summary>
        /// True only while a manager object exists and the client still reports it connected.
        /// </summary>
        public bool Connected
        {
            get
            {
                return (QueueManager != null && QueueManager.IsConnected);
            }
        }

        protected MqResult ConnectionResult { get; private set; }

        public MqmDnetConnection(MqConnectionParameters parameters)
        {
            open(parameters);
        }

        /// <summary>
        /// Stores the parameters first, because every other method reads queue names and settings
        /// from them.
        /// </summary>
        internal void open(MqConnectionParameters parameters)
        {
            Parameters = parameters;
            // проверка возможности загрузки .dll
            try
            {
                // Building and writing an empty message loads the MQ client library early, so a
                // missing or broken DLL is reported as an initialization error rather than failing
                // inside a later call.
                MQMessage msg = new MQMessage();
                msg.WriteString(string.Empty);
            }
            catch (Exception ex)
            {
                throw new MqException("amqmdnet.dll initialization error: " + ex.Message);
            }

            MqManagerFactory factory = new MqManagerFactory(Parameters.Host, Parameters.Port, Parameters.ChannelName);

            Hashtable props = new Hashtable();
            // Credentials go into the property table only when a login is given; otherwise the
            // table stays empty.
            if (!String.IsNullOrEmpty(Parameters.Login))
            {
                props.Add(MQC.USER_ID_PROPERTY, Parameters.Login);
                props.Add(MQC.PASSWORD_PROPERTY, Parameters.Password);
            }

            // Reconnects when there is no manager, it has dropped, or its name differs from the
            // requested one (names are trimmed and compared case-insensitively). From the
            // constructor the field is still null, so a connection is always created there.
            if ((QueueManager == null || !QueueManager.IsConnected || 
                String.Compare(QueueManager.Name.Trim(), Parameters.QueueManager, true) != 0))
            {
                // Disconnects any earlier manager before replacing the reference.
                close();
                
                try
                {
                    QueueManager = factory.makeQueueManager(Parameters.QueueManager, props);
                    if (!QueueManager.IsConnected)
                    {
                        QueueManager.Connect(); // throws MQException
                    }
                }
                catch (MQException ex)
                {
                    throw new MqException("Open connection: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
                }
            }
        }

        /// <summary>
        /// Confirms the output queue can be opened for output on the current connection, then
        /// closes it at once; no message is sent.
        /// </summary>
        public void check()
        {
            if (!Connected)
                throw new MqException("The connection is not established");

            MQQueue queue = null;
            try
            {
                QueueManager.OpenOptions = MQC.MQOO_OUTPUT;
                queue = QueueManager.AccessQueue(Parameters.OutputQueue, QueueManager.OpenOptions);
            }
            catch (MQException ex)
            {
                throw new MqException("Check connection: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
            }
            finally
            {
                if (queue != null)
                    queue.Close();
            }
        }

        /// <summary>
        /// Disconnects and closes the manager if needed. On success the reference is kept; on
        /// MQException it is dropped, so Connected becomes false.
        /// </summary>
        public void close()
        {
            if (QueueManager != null)
            {
                try
                {
                    if (QueueManager.IsConnected)
                    {
                        QueueManager.Disconnect();
                    }
                    if (QueueManager.IsOpen)
                    {
                        QueueManager.Close();
                    }
                }
                catch (MQException ex)
                {
                    QueueManager = null;
                    throw new MqException("Close connection: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
                }
            }
        }

        /// <summary>
        /// Browses the input queue without removing anything and returns one header per message.
        /// The loop stops at the current depth, at 50 headers, or once the summed message lengths
        /// reach 104857600 bytes (100 × 1024 × 1024). For example, a queue of 3 messages yields 3
        /// headers.
        /// </summary>
        public List<MqMessageHeader> getMessages()
        {
            if (!Connected)
                throw new MqException("The connection is not established");

            List<MqMessageHeader> res = new List<MqMessageHeader>();

            QueueManager.OpenOptions = MQC.MQOO_INPUT_SHARED | MQC.MQOO_INQUIRE |
                MQC.MQOO_BROWSE;
            MQQueue queue = null;
            try
            {
                queue = QueueManager.AccessQueue(Parameters.InputQueue, QueueManager.OpenOptions);
                MQGetMessageOptions getOptions = new MQGetMessageOptions();
                getOptions.Options = MQC.MQGMO_BROWSE_FIRST;
                uint totalMessageLength = 0;
                while (queue.CurrentDepth != 0 && res.Count < queue.CurrentDepth &&
                    res.Count < 50 && totalMessageLength < 104857600u)
                {
                    MQMessage msg = new MQMessage();
                    msg.Version = MQC.MQMD_VERSION_2;
                    queue.Get(msg, getOptions);
                    // After the first browse, the cursor moves forward so each Get returns the
                    // next message instead of the first again.
                    getOptions.Options = MQC.MQGMO_BROWSE_NEXT;
                    totalMessageLength += (uint)msg.MessageLength;
                    MqMessageHeader header = new MqMessageHeader(msg.MessageId, msg.Format, msg.DataLength);
                    res.Add(header);
                }
            }
            catch (MQException ex)
            {
                // Any MQ failure drops the connection, so callers must call open again before
                // further use.
                QueueManager = null;
                throw new MqException("getMessages: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
            }
            finally
            {
                if (queue != null)
                    queue.Close();
            }

            return res;
        }

        /// <summary>
        /// Browses the head of the input queue and returns its full body, or null when the queue is
        /// empty; the message stays on the queue.
        /// </summary>
        public MqMessage getFirstMessage()
        {
            if (!Connected)
                throw new MqException("The connection is not established");

            MqMessage retval = null;
            MQMessage msg = new MQMessage();
            msg.Version = MQC.MQMD_VERSION_2;
            QueueManager.OpenOptions = MQC.MQOO_INPUT_SHARED | MQC.MQOO_INQUIRE |
                MQC.MQOO_BROWSE;
            MQQueue queue = null;
            try
            {
                queue = QueueManager.AccessQueue(Parameters.InputQueue, QueueManager.OpenOptions);
                if (queue.CurrentDepth != 0)
                {
                    MQGetMessageOptions getOptions = new MQGetMessageOptions();
                    getOptions.Options = MQC.MQGMO_BROWSE_FIRST;
                    queue.Get(msg, getOptions);
                    // Reads MessageLength bytes, the whole body of the browsed message.
                    retval = new MqMessage(msg.MessageId, msg.Format, msg.ReadBytes(msg.MessageLength));
                }
            }
            catch (MQException ex)
            {
                QueueManager = null;
                throw new MqException("getFirstMessage: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
            }
            finally
            {
                // The message buffer is cleared in finally so its contents are not kept after a
                // read or a failure.
                if (msg != null)
                    msg.ClearMessage();
                if (queue != null)
                    queue.Close();
            }

            return retval;
        }

        /// <summary>
        /// Returns the body of the message named by the header without removing it; deleteMessage
        /// removes it.
        /// </summary>
        public MqMessage getMessage(MqMessageHeader header)
        {
            if (!Connected)
                throw new MqException("The connection is not established");

            MqMessage res = null;
            MQMessage msg = new MQMessage();
            msg.Version = MQC.MQMD_VERSION_2;
            // The id is set before Get so the browse looks for that message rather than simply the
            // queue head.
            msg.MessageId = header.MessageId;
            MQQueue queue = null;
            try
            {
                QueueManager.OpenOptions = MQC.MQOO_INPUT_SHARED | MQC.MQOO_INQUIRE |
                    MQC.MQOO_BROWSE;
                queue = QueueManager.AccessQueue(Parameters.InputQueue, QueueManager.OpenOptions);
                MQGetMessageOptions getOptions = new MQGetMessageOptions();
                getOptions.Options = MQC.MQGMO_BROWSE_FIRST;
                queue.Get(msg, getOptions);
                res = new MqMessage(msg.MessageId, msg.Format, msg.ReadBytes(msg.MessageLength));
            }
            catch (MQException ex)
            {
                QueueManager = null;
                throw new MqException("getMessage: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
            }
            finally
            {
                if (msg != null) msg.ClearMessage();
                if (queue != null) queue.Close();
            }
            return res;
        }

        /// <summary>
        /// Puts the data on the output queue of the configured queue manager, with reply-to names
        /// taken from the parameters, and returns the message id as a hex string.
        /// </summary>
        public string putMessage(string format, byte[] data)
        {
            if (!Connected)
                throw new MqException("The connection is not established");

            MQMessage msg = MakeOutputMessage(new MqMessage(format, data));
            msg.ReplyToQueueManagerName = Parameters.ReplyQueueManager;
            msg.ReplyToQueueName = Parameters.ReplyQueue;
            try
            {
                QueueManager.OpenOptions = MQC.MQOO_OUTPUT;
                MQPutMessageOptions putOptions = new MQPutMessageOptions();
                QueueManager.Put(Parameters.OutputQueue, Parameters.QueueManager, msg, putOptions);
                // The id is read after Put, so it holds the value the message was sent with,
                // including one the queue manager generated.
                return MqMessage.GetIdHexString(msg.MessageId);
            }
            catch (MQException ex)
            {
                QueueManager = null;
                throw new MqException("putMessage: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
            }
            finally
            {
                if (msg != null) 
                    msg.ClearMessage();
            }
        }

        /// <summary>
        /// Builds an outgoing datagram with no expiry, native encoding, segmentation allowed and
        /// the report options from the parameters.
        /// </summary>
        private MQMessage MakeOutputMessage(MqMessage item)
        {
            MQMessage outMsg = new MQMessage();
            outMsg.Version = MQC.MQMD_VERSION_2;
            outMsg.Expiry = MQC.MQEI_UNLIMITED;
            outMsg.Encoding = MQC.MQENC_NATIVE;
            outMsg.MessageFlags = MQC.MQMF_SEGMENTATION_ALLOWED;
            outMsg.MessageType = MQC.MQMT_DATAGRAM;
            outMsg.Report = Parameters.ReportType;

            // The format is left-aligned and padded to eight characters, the MQ format field
            // width; "MQSTR" becomes "MQSTR" plus three spaces.
            outMsg.Format = String.Format("{0,-8}", item.Format);
            if (Parameters.ConnectionType == MqConnectionType.QA)
            {
                // For QA connections the id is reset to none, leaving the queue manager to
                // generate one when the message is put.
                outMsg.MessageId = MQC.MQMI_NONE;
            }

            outMsg.Write(item.Data, 0, item.Data.Length);

            return outMsg;
        }


        /// <summary>
        /// Removes the message named by the header with a destructive get, not a browse.
        /// </summary>
        public void deleteMessage(MqMessageHeader header)
        {
            if (!Connected)
                throw new MqException("The connection is not established");

            MQMessage msg = new MQMessage();
            msg.MessageId = header.MessageId;
            MQQueue queue = null;
            try
            {
                QueueManager.OpenOptions = MQC.MQOO_INPUT_AS_Q_DEF | MQC.MQOO_INQUIRE |
                    MQC.MQOO_BROWSE;
                queue = QueueManager.AccessQueue(Parameters.InputQueue, QueueManager.OpenOptions);
                MQGetMessageOptions getOptions = new MQGetMessageOptions();
                // Accepting a truncated message lets the get complete and remove the message even
                // if the body does not fit the buffer, since the content is not needed.
                getOptions.Options = MQC.MQGMO_ACCEPT_TRUNCATED_MSG;
                queue.Get(msg, getOptions);
            }
            catch (MQException ex)
            {
                QueueManager = null;
                throw new MqException("deleteMessage: the reason code is : " + ex.ReasonCode.ToString(), new MqResult(ex.CompletionCode, ex.ReasonCode));
            }
            finally
            {
                if (msg != null)
                    msg.ClearMessage();
                if (queue != null)
                    queue.Close();
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // Для определения избыточных вызовов

        /// <summary>
        /// Calls close only on explicit disposal. When the finalizer runs, only the flag is set,
        /// because the manager may already have been collected. The flag makes repeated calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    close();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// A finalizer-only path does not disconnect, so callers should dispose explicitly.
        /// </summary>
        ~MqmDnetConnection() {
            Dispose(false);
        }

        // Этот код добавлен для правильной реализации шаблона высвобождаемого класса.
        public void Dispose()
        {
            // Не изменяйте этот код. Разместите код очистки выше, в методе void Dispose(bool disposing).
            Dispose(true);
            // The finalizer is skipped once explicit disposal has closed the connection.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
