/*
 * Receiver for the wmq protocol whose base class holds the reader. This class adds deletion with
 * retries and closes MQ readers.
 */
using System;
using obveza.Logs;
using obveza.Transport.SvkMqInteraction;

namespace obveza.Transport
{
	public class SvkMqInput : ASvkMessageReceiver
	{
		protected override string ProtocolName
		{
			get
			{
				return "wmq";
			}
		}
		public SvkMqInput(String uri, GateParameters gate_parameters, IReader reader)
			: base(uri, gate_parameters, reader)
		{
		}

		public override void Delete(SourceItem item)
		{
			// Makes up to attempCount tries and waits between failures. A terminate request from
			// waitOrTerminate ends the loop with no further tries, and the last failure is only
			// logged.
			for (var ntry = attempCount; ntry > 0; ntry--)
			{
				try
				{
					Reader.Delete(item);
				}
				catch (Exception exception)
				{
					ObvezaLog.Print(LogMsgTypes.err, gateName + " : wmq.delete", exception.Message);
					ObvezaLog.Print(LogMsgTypes.trace, gateName + " - wmq.delete", exception.ToString());
					if (ntry > 1)
					{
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
			base.Close();
			(Reader as ASvkMqReader)?.Close();
		}
	}
}
