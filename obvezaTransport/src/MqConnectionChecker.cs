/*
 * Checks an MQ gateway by connecting to the main server and then to each reserve server, writing
 * each step to an alert window. CheckConnection rewrites the host and port of the parameters
 * object passed in for each attempt, and its finally block restores the original values even after
 * an exception or a cancel. tryConnect opens a connection, runs its check, reads the message count
 * and turns known MQ reason codes into readable hints.
 */
using obveza.Mq;
using obveza.Tools;
using obveza.Transport.Properties;
using System;
using System.Threading;

namespace obveza.Transport
{
	public class MqConnectionChecker
	{
		private readonly IAlert _alert;
		private readonly MqConnectionParameters _connectionParameters;

		private CancellationToken _cancellationToken;

		public MqConnectionChecker(MqConnectionParameters connectionParameters, IAlert alert)
		{
			_alert = alert;
			_connectionParameters = connectionParameters;
		}

		public void CheckConnection(string reservedHosts, CancellationToken cancellationToken)
		{
			_cancellationToken = cancellationToken;
			showAlertWindow(Resources.SvkMQConnCheckingCaption, "");
			var originalHost = _connectionParameters.Host;
			var originalPort = _connectionParameters.Port;
			try
			{
				// The main server is passed as "host:port", the same form that changeHostTo parses
				// back.
				var mqServerReserveList = new MqServerReserveList(
					$"{_connectionParameters.Host}:{_connectionParameters.Port}",
					reservedHosts);
				for (var i = 0; i < mqServerReserveList.Length && !cancellationToken.IsCancellationRequested; i++)
				{
					changeHostTo(mqServerReserveList.GetCurrentHost());
					tryConnect();
					mqServerReserveList.ChooseNextHost();
				}
			}
			finally
			{
				_connectionParameters.Host = originalHost;
				_connectionParameters.Port = originalPort;
			}
		}

		private void tryConnect()
		{
			try
			{
				addAlertText("\r\n");
				addAlertText(string.Format(Resources.SvkMQConnCheckingText, _connectionParameters.Host,
					_connectionParameters.Port, _connectionParameters.ChannelName));

				using (var mqmDnetConnection = new IbmMqTransport.MqmDnetConnection(_connectionParameters))
				{
					addAlertText(
						string.Format(Resources.SvkQueueManager, _connectionParameters.QueueManager));
					addAlertText("\r\n");
					addAlertText(Resources.svkConnected);

					mqmDnetConnection.check();
					addAlertText(string.Format(Resources.SvkQueueName, _connectionParameters.OutputQueue));

					// The count returned by getMessages is reported as the queue depth.
					int messagesCount = mqmDnetConnection.getMessages().Count;
					addAlertText(string.Format(Resources.SvkQueueName, _connectionParameters.InputQueue));
					addAlertText(string.Format(Resources.SvkQueueDepth, messagesCount));
				}

				addAlertText(Resources.SvkStatusSuccess);
			}
			catch (MqException mqm) when (mqm.Result != null)
			{
				logReasonCode(mqm.Result.ReasonCode);
				logException(mqm);
			}
			catch (Exception e)
			{
				logException(e);
			}
			// Runs after both success and failure, which separates the attempts in the report.
			addAlertText("\r\n");
		}

		/// <summary>
		/// Splits at ':'. "bk:1415" gives host "bk" and port 1415, while "bk", a non-numeric port,
		/// or a port above 65535 falls back to the default port.
		/// </summary>
		private void changeHostTo(string newHost)
		{
			var parts = newHost.Split(':');
			_connectionParameters.Host = parts[0];
			if (parts.Length < 2 || !ushort.TryParse(parts[1], out var port))
			{
				_connectionParameters.Port = MqParameters.DefaultPortNumber;
				return;
			}

			_connectionParameters.Port = port;
		}

		private void logException(Exception error)
		{
			addAlertText("\r\n" + error.Message);
			addAlertText("\r\n" + error);
		}

		private void logReasonCode(int /*MQRC*/ reasonCode)
		{
			// Each listed code adds its matching resource text. Any other code adds nothing,
			// leaving only the exception text.
			switch (reasonCode)
			{
				case 2035:
					addAlertText("\r\n" + Resources.SvkAuthError);
					break;
				case 2058:
					addAlertText(Resources.SvkWrongManager);
					break;
				case 2085:
					addAlertText(Resources.SvkWrongQueue);
					break;
				case 2540: //MQRCCF_CHANNEL_NOT_FOUND
					addAlertText(Resources.SvkWrongChannel);
					break;
				case 2538: //MQRC_HOST_NOT_AVAILABLE
				case 2539: //MQRC_CHANNEL_NOT_AVAILABLE
					addAlertText(Resources.SvkServerNotFound);
					break;
			}
		}

		private void showAlertWindow(string caption, string message)
		{
			if (_alert == null) Alert.Show(caption, message);
			else _alert.ShowWindow(caption, message);
		}

		private void addAlertText(string message)
		{
			if (_cancellationToken.IsCancellationRequested)
			{
				return;
			}

			if (_alert == null) Alert.AddText(message);
			else _alert.AddMessageText(message);
		}
	}
}
