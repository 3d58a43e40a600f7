/*
 * Builds the inbound and outbound transport endpoints for a gate from its interface type, URI and
 * configuration. File, MQ and AMQP endpoints come straight from their constructors or factory.
 * SvkMQ and SvkHTTP endpoints wrap a reader or writer that is handed a host reserve list. Reserve
 * lists are cached in a static dictionary keyed by the primary host, so every endpoint aimed at
 * the same host shares one list. After an Svk endpoint is built, network authentication runs when
 * the configuration enables it.
 */
using obveza.Transport;
using obveza.Transport.Amqp;
using obveza.Transport.ClientMqInteraction;
using obveza.Transport.FileInteraction;
using obveza.Transport.SvkMqInteraction;
using obveza.Transport.SvkMqInteraction.Transport;
using uarm.Cfg;
using uarm.Common.UI;

namespace uarm.Transport
{
	public static class MessageSourceCreator
	{
        #region HostReserveLists

        /// <summary>
        /// Runs once, before the first use of the class, so the sender name is set before any Svk
        /// endpoint is created.
        /// </summary>
        static MessageSourceCreator()
        {
            ASvkSource.DefaultMailSenderName = ""; // <<< Добавлено на случай, когда очередь передачи формируется от клиента (как получателя), и она в кодировке utf-8 выдает ошибку
        }

        /// <summary>
        /// One reserve list per primary host key. Once a key is cached, later gates with different
        /// ReservedHosts still get the first list.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, AHostReserveList> HostReserveLists = new System.Collections.Generic.Dictionary<string, AHostReserveList>();
        private static object HostReserveListsLock = new object();

        /// <summary>
        /// Returns null when no reserved hosts are configured, when the protocol is neither Http
        /// nor Mq, or when no host can be taken from the address. The receiver flag picks the From
        /// address, otherwise the To address.
        /// </summary>
        private static AHostReserveList getHostReserveList(UarmCfg.GatePrm gatePrm, bool receiver)
        {
            if (string.IsNullOrEmpty(gatePrm.SvkParameters.ReservedHosts)) return null; // ни одного дополнительного пока не задано.

            string hostReserveKey = null;

            if (gatePrm.SvkParameters.Protocol == Protocol.Http)
            {
                hostReserveKey = HttpUrlReserveList.GetHostFromAddress(receiver ? gatePrm.SvkParameters.httpServerFrom : gatePrm.SvkParameters.httpServerTo);
            }
            else if (gatePrm.SvkParameters.Protocol == Protocol.Mq)
            {
                MqParameters mqParams = new MqParameters(receiver ? gatePrm.SvkParameters.mqAdrFrom() : gatePrm.SvkParameters.mqAdrTo());
                // For example, host "gw" and port 1414 give the key "gw:1414".
                hostReserveKey = string.Format("{0}:{1}", mqParams.Host, mqParams.Port);
            }

            if (hostReserveKey == null) return null;

            // Lookup and insert happen under one lock so two threads cannot both miss and then
            // both call Add, which would throw on the duplicate key.
            lock (HostReserveListsLock)
            {
                AHostReserveList hostReserveList;
                if (HostReserveLists.TryGetValue(hostReserveKey, out hostReserveList) == false)
                {
                    if (gatePrm.SvkParameters.Protocol == Protocol.Http)
                    {
                        hostReserveList = new HttpUrlReserveList(hostReserveKey, gatePrm.SvkParameters.ReservedHosts);
                    }
                    else if (gatePrm.SvkParameters.Protocol == Protocol.Mq)
                    {
                        hostReserveList = new MqServerReserveList(hostReserveKey, gatePrm.SvkParameters.ReservedHosts);
                    }
                    HostReserveLists.Add(hostReserveKey, hostReserveList);
                }
                return hostReserveList;
            }
        }

        #endregion HostReserveLists

        /// <summary> Создаём входной интерфейс. </summary>
		public static IMessageReceiver CreateReceiver(InterfaceType interfaceType, string uri, UarmCfg.GatePrm gatePrm)
		{
			IMessageReceiver receiver = null;

            // Computed for every interface type, but only the Svk branches use it.
            AHostReserveList hostReserveList = getHostReserveList(gatePrm, true);

            switch (interfaceType)
			{
				// These branches return at once and skip the authentication step below.
				case InterfaceType.FileSystem:
					return new FileReceiver(uri);
				case InterfaceType.MessageQueue:
					return new BufferedMqReceiver(uri, gatePrm.pointInterface.useDIME);
				case InterfaceType.Amqp:
					return AmqpFactory.CreateMessageReceiver(uri, gatePrm.pointInterface.IsAmqpSslEnabled, gatePrm.pointInterface.useDIME, gatePrm.pointInterface.AmqpClientSslUserName, gatePrm.pointInterface.AmqpClientSslPassword);
				case InterfaceType.SvkMQ:

					SvkMqReader mq_reader = (new SvkMqReader(uri, gatePrm.SvkParameters, hostReserveList));
					// ReceiptByPiece selects the piece-by-piece input; otherwise the buffered
					// variant is used.
					if (gatePrm.SvkParameters.ReceiptByPiece)
					    receiver = new SvkMqInput(uri, gatePrm, mq_reader);
                    else
                        receiver = new BufferedSvkMqInput(uri, gatePrm, mq_reader);

					break;
				case InterfaceType.SvkHTTP:
                    
					// The "as" cast gives null when the cached list is an MQ list, for example
					// when the protocol is Mq but the interface is SvkHTTP.
					SvkHttpReader http_reader = new SvkHttpReader(uri, gatePrm.SvkParameters, hostReserveList as obveza.Transport.HttpUrlReserveList);
					if (gatePrm.SvkParameters.ReceiptByPiece)
					    receiver = new SvkHttpInput(uri, gatePrm, http_reader);
                    else
                        receiver = new BufferedSvkHttpInput(uri, gatePrm, http_reader);

					break;
			}

            // An unmatched interface type leaves receiver null, so nothing is authenticated and
            // null is returned.
            if (receiver is ASvkSource) authenticate(gatePrm.SvkParameters.NetworkAuthenticationParameters);

			return receiver;
		}

		/// <summary> Создаём исходящий интерфейс. </summary>
		public static IMessageSender CreateSender(InterfaceType interfaceType, string uri, UarmCfg.GatePrm gatePrm)
		{
            IMessageSender sender = null;

            AHostReserveList hostReserveList = getHostReserveList(gatePrm, false);

			switch (interfaceType)
			{
				case InterfaceType.FileSystem:
					return new FileSender(uri);
				case InterfaceType.MessageQueue:
					return new MqMessageSender(uri, gatePrm.pointInterface.useDIME);
				case InterfaceType.Amqp:
					return AmqpFactory.CreateMessageSender(uri, gatePrm.pointInterface.IsAmqpSslEnabled, gatePrm.pointInterface.useDIME, gatePrm.pointInterface.AmqpClientSslUserName, gatePrm.pointInterface.AmqpClientSslPassword);
				case InterfaceType.SvkMQ:
					sender = new SvkMqOutput(uri, gatePrm, new SvkMqWriter(uri, gatePrm.SvkParameters, hostReserveList));
					break;
				case InterfaceType.SvkHTTP:
                    sender = new SvkHttpOutput(uri, gatePrm, new SvkHttpWriter(uri, gatePrm.SvkParameters, hostReserveList as HttpUrlReserveList));
                    break;
			}

            // Only the two Svk outputs reach this point with a non-null sender.
            if (sender is ASvkSource) authenticate(gatePrm.SvkParameters.NetworkAuthenticationParameters);

            return sender;
		}

        private static void authenticate(NetworkAuthenticationConfig network_authentication_parameters)
        {
            if (network_authentication_parameters.NetAuth)
            {
                // The static handler is replaced on every call and is set before Authenticate, so
                // failures during it are shown in an error box.
                NetAuth.TelnetLoginExceptionsPerformer = delegate(System.Exception error, string action)
                {
                    ErrorBox.Show(error, action);
                };
                NetAuth.Authenticate(network_authentication_parameters);
            }
        }
	}
}
