/*
 * Base for gateway sources that run remote queries with retries and report changes in link state.
 * Subclasses pass each query to doQuery, which retries it up to the configured attempt count with
 * a five-second pause between tries. It reports a success, or a final failure, to processConnect,
 * which shows or hides an alert window and sends mail only when the state flips. Close sets a flag
 * that cuts any pause short, so a pending doQuery returns early.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using obveza.Tools;
using obveza.Transport.Properties;
using obveza.Logs;

namespace obveza.Transport
{
	/// <summary>
	/// abstract class for SOAP source
	/// </summary>
	public abstract class ASvkSource: ASource
	{
		protected delegate void QueryMethod();
		
		/// <summary>
		/// setup or get default mail sender name
		/// </summary>
		public static string DefaultMailSenderName { get; set; } = "";
		
		/// <summary>
		/// Set by Close, possibly from another thread; volatile so the polling loop in
		/// waitOrTerminate sees the change.
		/// </summary>
		protected volatile bool bTerminate;

		protected readonly MailSender MailSender;

		protected readonly GateParameters gatePrm;

		internal IAlert AlertForm { get; set; }

		protected string gateName = "";
		
		/// <summary>
		/// Starts as true, so a first successful query changes nothing and a first failure counts
		/// as a state flip.
		/// </summary>
		protected bool _isConnected = true;

		protected int attempCount = 3;

		/// <summary>
		/// construct SOAP source
		/// </summary>
		/// <param name="uri"></param>
		/// <param name="gate_parameters"></param>
		protected ASvkSource(string uri, GateParameters gate_parameters)
			: base(uri)
		{
			if (gate_parameters == null)
				throw new ArgumentNullException(nameof(gate_parameters));
			attempCount = gate_parameters.SvkParameters.Attempt;
			gateName = gate_parameters.Name;
			gatePrm = gate_parameters;

			if (gatePrm.NotificationParameters.bMsgOnMail)
				MailSender = new MailSender(gatePrm.NotificationParameters,
					gate_parameters.Name ?? DefaultMailSenderName, false);
		}

		protected void processConnect(bool isConnected, string errorMessage)
		{
			if (_isConnected != isConnected)
			{
				_isConnected = isConnected;
				if (gatePrm.NotificationParameters.bMsgOnScreen)
				{
					if (isConnected)
						using (AlertForm)
							AlertForm.HideWindow();
					else
					{
						AlertForm = Alert.Create();
						try
						{
							AlertForm.ShowWindow(Resources.trnsConnectionLostStatus,
								gateName + "\r\n" + DateTime.Now + "\r\n" + errorMessage);
						}
						catch { }
					}
				}

				MailSender?.sendConnectionState(gatePrm.NotificationParameters.addrConnectionTo, isConnected,
					errorMessage);
			}
		}

		/// <summary>
		/// Returns the text of the last caught exception, or null if none was caught. With
		/// attempCount 3 and three failures it tries three times and waits twice. An attempt count
		/// of zero or below runs nothing and returns null.
		/// </summary>
		protected string doQuery(string query_method_name, QueryMethod query_method)
		{
			string lastErrorMessage = null;
			for (int ntry = attempCount; ntry > 0; ntry--)
			{
				try
				{
					query_method();
					processConnect(true,//isConnected - связь установлена
														"");
				}
				catch (Exception ex)
				{
					ObvezaLog.Print(LogMsgTypes.Warning, $"{gateName} : {query_method_name}", ex.Message);
					lastErrorMessage = ex.ToString();
					ObvezaLog.Print(LogMsgTypes.Warning, $"{gateName} - {query_method_name}", lastErrorMessage);
					if (ntry > 1)  //еще не последняя попытка
					{
						if (waitOrTerminate(5))
							return lastErrorMessage;
					}
					else
						processConnect(false,//isConnected - разорвана
														ex.ToString()
							);
					continue;//try again
				}
				break;//ok break
			}
			return lastErrorMessage;
		}
		/// <summary>
		/// Sleeps in 100 ms steps, seconds * 10 times, so 5 gives about five seconds. Returns true
		/// as soon as Close has set the flag.
		/// </summary>
		protected bool waitOrTerminate(int seconds)
		{
			for (int i = 0; i < seconds * 10; i++)
			{
				Thread.Sleep(100);
				if (bTerminate)
					return true;
			}
			return false;
		}

		public override void Close()
		{
			bTerminate = true;
		}
	}
}
