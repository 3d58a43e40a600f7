/*
 * Builds one exchange point from its configuration and controls its lifetime. The constructor
 * creates the report channel, the client connection and the central bank connection, then creates
 * a receiver if RcvActive is set, and a sender and a preparer if SndActive is set. The preparer is
 * given the sender. start, restart and done open, reopen and close the channels around starting
 * and stopping the handlers in a fixed order, and skip handlers that were not created.
 */
using System;
using System.IO;

using obveza.Transport;

using uarm.Cfg;
using uarm.Common.Tools;


namespace uarm.Gate.SAX
{
    /// <summary>
    /// Each instance is created by UarmGate.Init for one active configuration entry.
    /// </summary>
    public class ProcessingPoint
    {
        #region Connections

        /// <summary>
        /// The connections and the report channel are created in the constructor whatever the flags
        /// say. The prepared folder exists only when SndActive is set.
        /// </summary>
        private ClientGateConnection ClientConnection;
        private CentralBankGateConnection CbrConnection;
        private PreparedMessagesFolder PreparedFolder;
        private ReportChannel ReportChannel;

        private GateBase Receiver;    // обработчик, принимающий сообщения от ЦОИ
        private GateBase Preparer;    // обработчик, помещающий ЭС из АС в очередь на отправку в ЦОИ
        private GateBase Sender;    // обработчик, отправляющий сообщения в ЦОИ

        #endregion


        /// <summary>
        /// Параметры точки обмена
        /// </summary>
        private UarmCfg.GatePrm Parameters { get; set; }

        /// <summary>
        /// Имя точки обмена
        /// </summary>
        public string ParametersName => Parameters.Name;

        /// <summary>
        /// Проинициализирована ли точка обмена
        /// </summary>
        public bool IsInited => (Receiver != null || Preparer != null || Sender != null);


        #region Constructor

        /// <summary>
        /// Конструктор точки обмена
        /// </summary>
        /// <param name="gatePrm">Параметры точки обмена</param>
        public ProcessingPoint(UarmCfg.GatePrm gatePrm)
        {
            // The history level records each step, so a failure can be traced to the step that was
            // running.
            new HistoryLevel("Инициализация точки обмена " + gatePrm.Name)
                .DoAction(history =>
                {
                    // установка параметров точки обмена
                    Parameters = gatePrm;

                    // Создание каналов
                    history.record("Создание канала диагностики");
                    // The report channel is created first because both connections take it as a
                    // constructor argument.
                    ReportChannel = new ReportChannel(Parameters);
                    ReportChannel.writeToLog(gatePrm.Name);

                    // соединение с клиентом
                    history.record("Создание соединения с АС клиента");
                    ClientConnection = new ClientGateConnection(Parameters, ReportChannel);

                    // Создание соединения с ЦОИ
                    history.record("Создание соединения с ПС БР");
                    CbrConnection = new CentralBankGateConnection(Parameters, ReportChannel);

                    // создание и инициализация приемного обработчика
                    if (Parameters.pointInterface.RcvActive)
                    {
                        history.record("Создание обработчика приема ЭС из ПС БР и передачи их в АС клиента");
                        // The receiver reads from the central bank connection and writes to the
                        // client connection.
                        Receiver = new GateRcv(Parameters, CbrConnection, ClientConnection);

                        history.record("Инициализация обработчика приема ЭС из ПС БР и передачи их в АС клиента");
                        Receiver.init();
                    }

                    // Создание и инициализация обработчиков отправки
                    if (Parameters.pointInterface.SndActive)
                    {
                        // проверка каталога
                        history.record("Проверка каталога для ЭС, подготовленных к отправке в ПС БР");
                        // The send directory is checked and created before PreparedMessagesFolder
                        // is built on it.
                        checkSndDirectory();

                        // каталог для временного хранения файлов
                        history.record("Получение доступа к каталогу для ЭС, подготовленных к отправке в ПС БР");
                        PreparedFolder = new PreparedMessagesFolder(Parameters);

                        // Создание обработчика передачи в ЦОИ
                        history.record("Создание обработчика отправки ЭС в ПС БР");
                        // The sender is created before the preparer because the preparer's
                        // constructor takes the sender.
                        Sender = new GateSndSvk(Parameters, PreparedFolder, CbrConnection);

                        history.record("Инициализация обработчика отправки ЭС в ПС БР");
                        Sender.init();

                        // Создание обработчика подготовки ЭС к отправке в ЦОИ
                        history.record("Создание обработчика подготовки ЭС, полученных от АС клиента, к отправке в ПС БР");
                        // The preparer puts messages from the client connection into the prepared
                        // folder that the sender reads.
                        Preparer = new GateSnd(Sender as GateSndSvk, Parameters, ClientConnection, PreparedFolder);

                        history.record("Инициализация обработчика подготовки ЭС, полученных от АС клиента, к отправке в ПС БР");
                        Preparer.init();
                    }
                });
        }

        #endregion

        #region Sender

        /// <summary>
        /// Проверка и создание каталога для ЭС, подготовленных к отправке в ПС БР
        /// </summary>
        private void checkSndDirectory()
        {
            new HistoryLevel("Проверка каталога для ЭС, подготовленных к отправке в ПС БР")
            .DoAction(history =>
            {
                history.record("Проверка наличия в настройках имени каталога");
                // An empty SndDir is replaced with a default derived from the point name; this
                // changes the shared Parameters object.
                if (String.IsNullOrEmpty(Parameters.pointInterface.SndDir))
                {
                    // установка имени каталога по умолчанию
                    history.record("Установка имени каталога по умолчанию");
                    Parameters.pointInterface.setDefaultSndDir(Parameters.Name);
                }

                history.record($"Создание URI {Parameters.pointInterface.SndDir}");
                // SndDir must parse as an absolute URI, or the Uri constructor throws and point
                // initialization fails; LocalPath gives the directory path.
                var uri = new Uri(Parameters.pointInterface.SndDir);

                history.record($"Проверка существования каталога {uri.LocalPath}");
                // Создание каталога
                if (!Directory.Exists(uri.LocalPath))
                {
                    history.record($"Создание каталога {uri.LocalPath}");
                    // The directory is created only when missing, so an existing directory and its
                    // contents are kept.
                    Directory.CreateDirectory(uri.LocalPath);
                }
            });
        }

        #endregion

        #region управление параметрами/работой

        /// <summary>
        /// Запуск точки обмена
        /// </summary>
        public void start()
        {
            new HistoryLevel("Запуск точки обмена " + Parameters.Name)
            .DoAction(history =>
            {
                // Открытие каналов
                history.record("Открытие канала диагностики");
                // All channels and connections are opened before any handler starts, so no handler
                // runs on a closed channel.
                ReportChannel.open();

                history.record("Создание подключения к АС клиента");
                ClientConnection.open();

                history.record("Создание подключения к ПС БР");
                CbrConnection.open();

                // Запуск обработчиков
                history.record("Запуск обработчика приема ЭС из ПС БР и передачи их в АС клиента");
                Receiver?.start();

                history.record("Создание подключения к каталогу с ЭС, подготовленными к отправке в ПС БР");
                // The prepared folder opens after the receiver starts but before the preparer and
                // the sender, the two handlers that use it.
                PreparedFolder?.open();

                history.record("Запуск обработчика подготовки ЭС к отправке в ПС БР");
                Preparer?.start();

                // запускаем обработчик отправки сообщений
                history.record("Запуск обработчика отправки ЭС в ПС БР");
                // The sender starts last, after the preparer and the folder it reads from.
                Sender?.start();
            });
        }

        /// <summary>
        /// Ресетирование точки обмена
        /// </summary> 
        public void restart()
        {
            // All handlers are stopped before any channel is reopened, so no handler is running
            // while its channels change.
            new HistoryLevel("Перезапуск точки обмена " + Parameters.Name)
            .DoAction(history =>
            {
                // останов
                history.record("Останов обработчика приема ЭС из ПС БР и передачи их в АС клиента");
                Receiver?.done();

                history.record("Останов обработчика подготовки ЭС к отправке в ПС БР");
                Preparer?.done();

                history.record("Останов обработчика отправки ЭС в ПС БР");
                Sender?.done();

                // переоткрытие каналов
                ReportChannel.reopen();
                // The prepared folder and the handlers are null when SndActive or RcvActive was
                // off, hence the null-conditional calls.
                PreparedFolder?.reopen();
                ClientConnection.reopen();
                CbrConnection.reopen();

                // перезапуск
                Receiver?.restart();
                Preparer?.restart();
                Sender?.restart();
            });
        }

        /// <summary>
        /// Завершение работы точки обмена
        /// </summary> 
        public void done()
        {
            // Останов обработчиков
            Receiver?.done();
            // Handlers are stopped before their connections and channels are closed.
            Preparer?.done();
            Sender?.done();

            // закрытие соединений
            ClientConnection.close();
            CbrConnection.close();

            // закрытие каналов
            ReportChannel.close();
            // The report channel is closed before the prepared folder.
            PreparedFolder?.close();
        }

        /// <summary>
        /// Привязка полномочий по работе с индикаторами
        /// </summary>
        public delegate void GateBinder(GateBase gate);
        /// <summary>
        /// The binder is called for each handler that exists, in the order receiver, preparer,
        /// sender.
        /// </summary>
        public void bindGates(GateBinder gate_binder)
        {
            if (Receiver != null) gate_binder(Receiver);
            if (Preparer != null) gate_binder(Preparer);
            if (Sender != null) gate_binder(Sender);
        }
        #endregion
    }
}
