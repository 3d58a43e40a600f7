/*
 * Buffered receiver that hands listing, reading and deleting of messages to an injected reader and
 * retries each operation up to attempCount times. After a failed try it calls waitOrTerminate(5)
 * before the next try, and it stops early when that call returns true. browse reports the
 * connection state through processConnect: success after any completed try, and failure only after
 * the last try fails.
 */
using obveza.Logs;
using obveza.Transport.SvkMqInteraction;
using System;
using System.Collections.Generic;

namespace obveza.Transport
{
	public class BufferedSvkMqInput : ABufferedSvkMessageReceiver
	{
		private readonly IReader _reader;
		public override string UriSource
		{
			get
			{
				return _reader.UriSource;
			}
		}
		public BufferedSvkMqInput(String uri, GateParameters gate_parameters, IReader reader)
			: base(uri, gate_parameters)
		{
			_reader = reader;
		}

		public override List<SourceItem> browse()
		{
			List<SourceItem> sources = new List<SourceItem>();
			// The loop counts down from attempCount. The break after the try ends it on the first
			// success, and continue moves on to the next try.
			for (long ntry = attempCount; ntry > 0; ntry--)
			{
				try
				{
					var result = _reader.BrowseAll();
					if (result != null)
					{
						sources = result;
					}
					processConnect(true, "");
				}
				catch (Exception exception)
				{
					ObvezaLog.Print(LogMsgTypes.err, gateName + " : wmq.browse", exception.Message);
					ObvezaLog.Print(LogMsgTypes.trace, gateName + " - wmq.browse", exception.ToString());
					if (ntry > 1)
					{
						// A true result from waitOrTerminate ends the retries and returns what has
						// been gathered so far, which is the empty list.
						if (waitOrTerminate(5))
							return sources;
					}
					else
					{
						processConnect(false, exception.ToString() + "\r\n" + exception.Message);
					}
					continue;
				}
				break;
			}
			ObvezaLog.Print(LogMsgTypes.trace, gateName + " - wmq.browse", String.Format("Получен список из {0} сообщений", sources.Count));
			return sources;
		}

		public override GetMessageDataResult getData(SourceItem item)
		{
			var result = new GetMessageDataResult();
			// Data starts as an empty array, so the item has no payload unless the reader fills
			// it.
			item.Data = new byte[0];
			for (var ntry = attempCount; ntry > 0; ntry--)
			{
				try
				{
					_reader.Read(item, result);
					// DataRead is set only when Read returns without throwing.
					result.DataRead = true;
				}
				catch (Exception exception)
				{
					ObvezaLog.Print(LogMsgTypes.err, gateName + " : wmq.getData", exception.Message);
					ObvezaLog.Print(LogMsgTypes.trace, gateName + " - wmq.getData", exception.ToString());
					if (ntry > 1)
					{
						if (waitOrTerminate(5))
							return result;
					}
					continue;
				}
				break;
			}
			return result;
		}

		public override void Delete(SourceItem item)
		{
			for (var ntry = attempCount; ntry > 0; ntry--)
			{
				try
				{
					_reader.Delete(item);
				}
				catch (Exception exception)
				{
					ObvezaLog.Print(LogMsgTypes.err, gateName + " : wmq.delete", exception.Message);
					ObvezaLog.Print(LogMsgTypes.trace, gateName + " - wmq.delete", exception.ToString());
					if (ntry > 1)
					{
						// Delete has no result to return, so a terminate request breaks out of the
						// loop here.
						if (waitOrTerminate(5))
							break;
					}
					continue;
				}
				break;
			}
		}

		public override void Close()
		{
			// The reader is closed only when it is an ASvkMqReader; any other reader is left as it
			// is.
			base.Close();
			(_reader as ASvkMqReader)?.Close();
		}
	}
}
