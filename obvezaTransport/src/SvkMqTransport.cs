/*
 * Base for the MQ reader and writer. It builds connection parameters from the queue URI and the
 * configuration, and runs calls on a connection with failover over a host reserve list. Host
 * changes only rewrite the host and port in ConnectionParameters, and the connector is asked to
 * make the connection before every call. ConnectionLock serializes calls on one instance, and the
 * static ConnectionAttemptLock serializes connection attempts across all instances.
 */
using obveza.Logs;
using System;

namespace obveza.Transport
{
	using obveza.Mq;
	using obveza.Transport.SvkMqInteraction;

	public abstract class SvkMqTransport
	{
		protected delegate void ConnectionCall();

		/// <summary>
		/// Because it is static, attempts from every transport in the process run one at a time.
		/// </summary>
		protected static readonly object ConnectionAttemptLock = new object();

		/// <summary>
		/// Per-instance lock that guards Connection for calls and for Close.
		/// </summary>
		protected readonly object ConnectionLock = new object();

		protected obveza.Mq.IMqConnection Connection;

		protected AMqConnector Connector { get; set; }

		protected MqParameters UriParameters;
		public MqConnectionParameters ConnectionParameters { get; protected set; }
		protected readonly AHostReserveList HostReserveList;
		public string UriSource
		{
			get
			{
				return ConnectionParameters.ConnectionName;
			}
		}

		protected SvkMqTransport(string uri, SvkConfig svkPrm, AHostReserveList host_reserve_list)
		{
			UriParameters = new MqParameters(uri);
			fillConnectionParameters(UriParameters, svkPrm);
			HostReserveList = host_reserve_list;
			if (HostReserveList != null)
			{
				HostReserveList.HostChangedEvent += host => changeHostTo(host);
				changeHostTo(HostReserveList.GetCurrentHost());
			}
			else
			{
				// Without a reserve list, the host and port come from the URI in host:port form.
				changeHostTo($"{UriParameters.Host}:{UriParameters.Port}");
			}
		}

		protected void callMethodWithConnection(ConnectionCall connection_call_method)
		{
			lock (ConnectionLock)
			{
				// On MqException the connection is closed and the next host is chosen. The loop
				// runs while attempts stay below the list length; with no list the comparison with
				// null is false, so the body runs once.
				var attempts = 0;
				do
				{
					attempts++;
					lock (ConnectionAttemptLock)
					{
						try
						{
							Connector.makeConnection(ConnectionParameters, ref Connection);
							connection_call_method();
							break;
						}
						catch (MqException mqException)
						{
							// Close takes ConnectionLock again, which works because Monitor locks
							// are reentrant for the same thread.
							Close();
							if (HostReserveList == null || HostReserveList.Length < 2)
							{
								throw;
							}
							// An exception with this reason code is rethrown without switching
							// hosts.
							if (mqException.Result != null && mqException.Result.ReasonCode == 2035)
							{
								throw;
							}
							ObvezaLog.Print(LogMsgTypes.err, "SvkMqTransport.makeConnection", mqException.Message);
							ObvezaLog.Print(LogMsgTypes.trace, "SvkMqTransport.makeConnection", mqException.ToString());
							// After as many failures as there are hosts, the list returns to the
							// main host and the exception is rethrown; e.g. with two hosts, the
							// second failure ends the call.
							if (attempts == HostReserveList.Length)
							{
								var newHost = HostReserveList.ChooseMainHost();
								ObvezaLog.PrintArgs(LogMsgTypes.err, "reconnect", Properties.Resources.trnsRedirectedToMainHostAfterAttemptsOuts, newHost);
								throw;
							}
							var oldHost = HostReserveList.GetCurrentHost();
							var newHst = HostReserveList.ChooseNextHost();
							ObvezaLog.PrintArgs(LogMsgTypes.err, "reconnect", Properties.Resources.trnsRedirectedAfterConnectionFailed, newHst, oldHost);
						}
					}
				} while (attempts < HostReserveList?.Length);
			}
		}

		void changeHostTo(string new_host)
		{
			// The port falls back to the default when there is no colon or the port is not
			// numeric; e.g. mq1:1515 gives port 1515, and mq1 gives the default.
			var parts = new_host.Split(':');
			ConnectionParameters.Host = parts[0];
			ConnectionParameters.Port = MqParameters.DefaultPortNumber;
			if (parts.Length > 1 && int.TryParse(parts[1], out int new_port))
			{
				ConnectionParameters.Port = new_port;
			}
		}

		public void Close()
		{
			lock (ConnectionLock)
			{
				if (Connection != null)
				{
					// The field is cleared before Dispose, so it no longer refers to the old
					// connection even if Dispose throws.
					var tempMQConnection = Connection;
					Connection = null;
					tempMQConnection.Dispose();
				}
			}

		}

		protected void fillConnectionParameters(MqParameters mqp, SvkConfig svkPrm)
		{
			// Host, channel, queue manager and queue are required, and any empty one stops
			// construction with SvkTransportException.
			if (string.IsNullOrEmpty(mqp.Host) || string.IsNullOrEmpty(mqp.Channel) || string.IsNullOrEmpty(mqp.QM) || string.IsNullOrEmpty(mqp.Queue))
			{
				throw new SvkTransportException(Properties.Resources.trnsWrongWMQParamsException);
			}

			string login = null;
			string pwd = null;
			// Login and password are passed only when application authentication is on; otherwise
			// both stay null.
			if (svkPrm.UseAppAuth)
			{
				login = svkPrm.AppUser;
				pwd = svkPrm.DecodedAppPsw;
			}

			ConnectionParameters = new MqConnectionParameters()
			{
				Host = mqp.Host,
				Port = mqp.Port,
				ChannelName = mqp.Channel,
				QueueManager = mqp.QM,
				ReplyQueueManager = mqp.QMReply,
				ReplyQueue = mqp.QueueReply,
				InputQueue = null,
				OutputQueue = null,
				Login = login,
				Password = pwd,
				ConnectionType = MqConnectionType.HOST
			};
			// ReportType starts from a base flag value and gains one more bit for each requested
			// ticket kind, combined with bitwise OR.
			ConnectionParameters.ReportType = 16777216;
			if (svkPrm.RequestCOATickets)
			{
				ConnectionParameters.ReportType |= 256;
			}
			if (svkPrm.RequestCODTickets)
			{
				ConnectionParameters.ReportType |= 2048;
			}
		}
	}

	/// <summary>
	/// Thrown for unusable transport settings or content, such as missing MQ parameters or an empty
	/// outgoing message.
	/// </summary>
	[Serializable()]
	public sealed class SvkTransportException : Exception
	{
		public SvkTransportException(string message)
			: base(message)
		{
		}

		SvkTransportException(System.Runtime.Serialization.SerializationInfo info,
		 System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
