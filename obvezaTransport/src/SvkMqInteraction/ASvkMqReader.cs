/*
 * Reads messages from the MQ input queue through the connection set up by the base transport,
 * running every `Connection` call inside `callMethodWithConnection`. `BrowseAll` lists queued
 * messages as header-only items. `ReadFirst` and `Read` fetch a message's bytes and parse them
 * into a `SourceItem` with `DataParsers.ParseData`, deleting any message whose data is empty.
 * `Read` and `Delete` cast `item.Object` to `MqMessageHeader`, so items must carry a header there;
 * `BrowseAll` and `ReadFirst` pass one as the `SourceItem`'s third constructor argument.
 */
using System;
using System.Collections.Generic;
using obveza.Logs;
using obveza.Transport.Helpers;
using obveza.Mq;

namespace obveza.Transport.SvkMqInteraction
{
	/// <summary>
	/// Общий слой для методов чтения объекта MQ
	/// </summary>
	public abstract class ASvkMqReader : SvkMqTransport, IReader
    {
		 /// <summary>
        /// Конструктор
        /// </summary>
        protected ASvkMqReader(string uri, SvkConfig svkPrm, AHostReserveList host_reserve_list)
            : base(uri, svkPrm, host_reserve_list)
        {
            // Runs in the constructor, so the input queue is fixed from the URI before any read
            // method is called.
            ConnectionParameters.InputQueue = UriParameters.Queue;
        }

        /// <summary>
        /// Перебирает все сообщения в очереди
        /// </summary>
        /// <returns></returns>
        public List<SourceItem> BrowseAll()
        {
	        // Stays null when the queue reports reason code 2033, and the null check below then
	        // returns an empty list. No other `MqException` is caught in this method.
	        List<MqMessageHeader> messages = null;
	        callMethodWithConnection(() =>
	        {
		        try
		        {
			        messages = Connection.getMessages();
		        }
		        catch (MqException e) when (e.Result.ReasonCode == 2033)
		        {
			        // Очередь пуста, отсутствуют сообщения — это нормально
			        ObvezaLog.Print(LogMsgTypes.Info, "Прием ЭС",
				        "В менеджере очередей отсутствуют сообщения");
		        }
	        });

	        List<SourceItem> list = new List<SourceItem>();

	        if (messages != null)
	        {
		        foreach (var message in messages)
		        {
			        // Keeps the header as the item's object so `Read` and `Delete` can cast it
			        // back later; no data is loaded here.
			        var item = new SourceItem(message.MessageId, message.Format.Trim(), message);

			        list.Add(item);
		        }
	        }

	        return list;
        }

        /// <summary>
        /// Получение первого сообщения из очереди
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public SourceItem ReadFirst(GetMessageDataResult result)
        {
	        // Elapsed time is recorded in `result` only when a non-empty message is parsed and
	        // returned.
	        DateTime time_start = DateTime.UtcNow;

	        MqMessage message = null;
	        callMethodWithConnection(() =>
	        {
		        message = Connection.getFirstMessage();
	        });

	        // A null item makes `ASvkMessageReceiver.GetNextItem` set `NoNextMessage` to true.
	        if (message == null) return null;

            if (message.Data.Length > 0)
            {
                SourceItem item = new SourceItem(
                     message.Id, message.Format.Trim(), message.getHeader());
                DataParsers.ParseData(item, message.Data);

                result.TimeOfOperation = DateTime.UtcNow - time_start;

                return item;
            }
            else
            {
	            // A zero-length message is deleted rather than returned. The caller gets null,
	            // exactly as for an empty queue.
	            callMethodWithConnection(() =>
	            {
		            Connection.deleteMessage(message.getHeader());
	            });

	            return null;
            }

            
        }

        /// <summary>
        /// Получение сообщения с указанным заголовком
        /// </summary>
        /// <param name="item"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool Read(SourceItem item, GetMessageDataResult result)
        {
	        DateTime time_start = DateTime.UtcNow;

	        // Throws `InvalidCastException` if the item was not built with a message header as its
	        // object.
	        MqMessageHeader message_header = (MqMessageHeader) item.Object;

	        MqMessage message = null;
	        callMethodWithConnection(()=>
	        {
		        message = Connection.getMessage(message_header);
	        });

	        // Same empty-data rule as `ReadFirst`, but the item keeps its old data and the caller
	        // gets false.
	        if (message.Data.Length > 0)
            {
                DataParsers.ParseData(item, message.Data);

                result.TimeOfOperation = DateTime.UtcNow - time_start;

                return true;
            }
            else
            {
	            callMethodWithConnection(()=>
	            {
		            Connection.deleteMessage(message_header);
	            });
                
                return false;
            }
        }

        /// <summary>
        /// Удаление обработанного сообщения
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Delete(SourceItem item)
        {
	        MqMessageHeader message_header = (MqMessageHeader) item.Object;
	        // Only `MqException` is turned into a logged false; any other exception propagates to
	        // the caller.
	        try
	        {
		        callMethodWithConnection(() =>
		        {
			        Connection.deleteMessage(message_header);
		        });

		        return true;
	        }
	        catch (MqException e)
	        {
		        ObvezaLog.Print(LogMsgTypes.Error, "Delete", e.Message);

		        return false;
	        }
        }

	}
}
