/*
 * Reads messages from the input queue named in the URI through the shared MQ connection of
 * MqTransport. Every queue call runs inside callMethodWithConnection, so it is serialised by the
 * lock and drops the connection on MqException. BrowseAll lists headers as SourceItems whose
 * Object is the header, and Read and Delete later use that header to fetch or remove the message.
 * Zero-length messages are deleted when met instead of being returned.
 */
using System.Collections.Generic;
using System.Diagnostics;

using obveza.Logs;
using obveza.Mq;
using obveza.Tools;
using obveza.Transport.Extensions;

namespace obveza.Transport.ClientMqInteraction.Transport
{
    public class MqReader : MqTransport, IReader
    {
        /// <summary>
        /// Reason code that the browse treats as an empty queue rather than as an error.
        /// </summary>
        private const int QUEUE_IS_EMPTY_REASON_CODE = 2033;

        public MqReader(string uri)
            : base(uri)
        {
            this.Connector = new MqConnector();
            // The base fills the parameters with null queues, and the reader sets only the input
            // queue.
            this.ConnectionParameters.InputQueue = this.UriParameters.Queue;
        }

        public List<SourceItem> BrowseAll()
        {
            var messages = new List<SourceItem>();

            this.callMethodWithConnection(delegate
            {
                // An empty queue ends the browse with a log entry and an empty list. Other MQ
                // errors propagate after the connection has been closed.
                try
                {
                    this.Connection.getMessages().ForEach(delegate(MqMessageHeader header)
                    {
                        var item = new SourceItem(header.MessageId, header.Format.Trim(), header);

                        messages.Add(item);
                    });
                }
                catch (MqException e) when (e.Result.ReasonCode == QUEUE_IS_EMPTY_REASON_CODE)
                {
                    ObvezaLog.Print(LogMsgTypes.Info, "Прием ЭС", "В менеджере очередей отсутствуют сообщения");
                }
            });

            return messages;
        }

        public bool Read(SourceItem item, GetMessageDataResult result)
        {
            var stopwatch = Stopwatch.StartNew();
            MqMessage message = null;
            var header = (MqMessageHeader)item.Object;

            this.callMethodWithConnection(delegate
            {
                message = this.Connection.getMessage(header);
            });

            // An empty body is not returned. The message is deleted in a second locked call and
            // false is returned, with TimeOfOperation left unset.
            if (message.Data.Length != 0)
            {
                item.Data = message.Data;
                result.TimeOfOperation = stopwatch.Elapsed;
                return true;
            }

            this.callMethodWithConnection(delegate
            {
                this.Connection.deleteMessage(header);
            });

            return false;
        }

        public bool Delete(SourceItem item)
        {
            // Only MqException is turned into false, and by then callMethodWithConnection has
            // already closed the connection.
            try
            {
                this.callMethodWithConnection(delegate
                {
                    this.Connection.deleteMessage((MqMessageHeader)item.Object);
                });

                return true;
            }
            catch (MqException mqEx)
            {
                ObvezaLog.Print(LogMsgTypes.Error, "Delete", mqEx.Message);
                return false;
            }
        }

        public SourceItem ReadFirst(GetMessageDataResult result)
        {
            MqMessage message = null;
            var stopwatch = Stopwatch.StartNew();
            
            this.callMethodWithConnection(delegate
            {
                message = this.Connection.getFirstMessage();
            });

            // Null means the connection returned no message. A zero-length message is also removed
            // and reported as null.
            if (message == null)
            {
                return null;
            }

            if (message.Data.Length != 0)
            {
                var item = new SourceItem(message.Id, message.Format.Trim(), message.getHeader())
                {
                    Data = message.Data
                };

                result.TimeOfOperation = stopwatch.Elapsed;

                return item;
            }

            this.callMethodWithConnection(delegate
            {
                this.Connection.deleteMessage(message.getHeader());
            });

            return null;
        }
    }
}
