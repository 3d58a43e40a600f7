/*
 * Sender that passes each outgoing message to an injected writer and retries up to attempCount
 * times, with a wait between failures. The connection state is reported through processConnect
 * after a successful try and after the last failed one.
 */
using obveza.Logs;
using obveza.Transport.SvkMqInteraction;
using System;
using System.IO;

namespace obveza.Transport
{
	public class SvkMqOutput : ASvkMessageSender
	{
		private readonly ISvkWriter _writer;
		public override string UriSource
		{
			get
			{
				return _writer.UriSource;
			}
		}
		public SvkMqOutput(String uri, GateParameters gate_parameters, ISvkWriter writer)
			: base(uri, gate_parameters)
		{
			_writer = writer;
		}

		public override ASendResult Put(AOutcomingMessage item)
		{
			SvkSendResult result = new SvkSendResult();
			// When DataInFile is set, Id holds the file path, and the whole file is loaded into
			// Data before sending.
			if (item.DataInFile)
			{
				item.Data = File.ReadAllBytes(item.Id);
			}
			for (var ntry = attempCount; ntry > 0; ntry--)
			{
				try
				{
					_writer.write(item, result);
					// Processed is set whenever write returns without throwing, whatever its bool
					// result.
					result.Processed = true;
					processConnect(true, "");
				}
				catch (Exception exception)
				{
					ObvezaLog.Print(LogMsgTypes.err, gateName + " : wmq.put", exception.Message);
					ObvezaLog.Print(LogMsgTypes.trace, gateName + " - wmq.put", exception.ToString());
					// Msg keeps the text of the latest exception, even if a later try succeeds.
					result.Msg = exception.ToString();
					if (ntry > 1)
					{
						if (waitOrTerminate(5))
							return result;
					}
					else
					{
						processConnect(false, exception.ToString() + "\r\n" + exception.Message);
					}
					continue;
				}
				break;
			}
			return result;
		}

		public override void Close()
		{
			base.Close();
			(_writer as ASvkMqWriter)?.Close();
		}
	}
}
