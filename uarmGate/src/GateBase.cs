/*
 * Base for gate handlers: it holds the input, output and report channels, runs a worker thread
 * whose body subclasses supply in processingThread, and verifies signatures on incoming files.
 * init calls the virtual initialize, start launches the thread, and done raises Terminate and
 * waits for the thread, aborting it after about ten seconds. CheckSign verifies the KA first and
 * stores its signer subject in KACertificateInfo, then verifies the ZK according to the configured
 * variant. postCheck compares the ZK signer against that stored subject, so the KA step must come
 * first. Failures surface as ProcessingException and update LastError, and MakeErrorFile and
 * CopyToError pass errors to the report channel.
 */
using obveza.Logs;
using obveza.Sign;
using obveza.Transport;
using obveza.Ufebs;
using obveza.Ufebs.Enums;
using obveza.Ufebs.Envelope;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using uarm.Cfg;
using uarm.Common.Tools;
using Comparator = uarm.Cfg.Comparator;

namespace uarm.Gate
{
    /// <summary>
    /// Базовый класс для обработчиков шлюза.
    /// </summary>
    /// <remarks>Класс оставлен для совместимости с классами чтения и пересылки</remarks>
    public abstract class GateBase
    {
        public readonly string GateName;
        /// <summary>
        /// Shared status object that the panel reads through Status; init, the wait loops and
        /// PerformTerminatingException write Inited, RemainingTime, Stop, Error and LastError into
        /// it.
        /// </summary>
        protected readonly GateComponentStatus GcsStatus = new GateComponentStatus();
        protected GateComponentStatus GcsPrevGateStatus;
        protected Thread GateHandlerThread;
        /// <summary>
        /// Null unless NotificationParameters.bSendOnError is set when the constructor runs, in
        /// which case sendErrorMessageOnEmail does nothing.
        /// </summary>
        protected readonly AMailSender MailSender = null;
        protected DownCounter _cycleCounter;
        /// <summary>
        /// Required key-usage OIDs for the KA signer. A null or empty array turns off the matching
        /// part of CheckOids and leaves only the regulation OID check.
        /// </summary>
        public string[] MustKAOIDs { get; set; }
        /// <summary>
        /// Required key-usage OIDs for the ZK signer, with the same null or empty rule as
        /// MustKAOIDs.
        /// </summary>
        public string[] MustZKOIDs { get; set; }
        public GateComponentStatus Status
        {
            get
            {
                return GcsStatus;
            }
        }

        /// <summary>
        /// Отправка письма об ошибке с сообщением subject и дополнительным сообщением messageTexst
        /// </summary>
        /// <param name="subject">Тема письма</param>
        /// <param name="message_text">Дополнительный текст</param>
        protected void sendErrorMessageOnEmail(string subject, string message_text)
        {
            // The recipient is read from the current GatePrm, while MailSender was chosen from the
            // parameters given to the constructor.
            MailSender?.sendErrorMessage(this.GatePrm.NotificationParameters.addrErrorTo, subject, message_text);
        }



        /// <summary>
        /// Каталог для хранения вспомогательных файлов
        /// </summary>
        public string tmpDir { get; set; }

        /// <summary>
        /// Признак проверки ДС шлюзом
        /// </summary>
        public bool IsValidate { get; set; }

        /// <summary>
        /// Passed unchanged to uarmVal.ValidateFile by validate.
        /// </summary>
        public bool Strong { get; set; }

        /// <summary>
        /// Выполнять проверку КА
        /// </summary>
        public bool DoCheckSign { get; set; }

        /// <summary>
        /// Выполнять проверку ЗК
        /// </summary>
        public bool CheckModeZK { get; set; }

        /// <summary>
        /// Информация о сертификате КА, с ключом которого был проверен КА
        /// </summary>
        public string KACertificateInfo { get; set; }

        /// <summary>
        /// Поток вводимых данных
        /// </summary>
        public IInputGateChannel InputChannel { get; set; }

        /// <summary>
        /// Поток выводимых данных
        /// </summary>
        public IOutputGateChannel OutputChannel { get; set; }

        /// <summary>
        /// Канал обработчика ошибочных сообщений для пересылки сообщений об ошибках в ошибочные
        /// </summary>
        public ReportChannel ReportChannel { get; set; }

        public Encoding Encoding { get; set; }
        public uarm.Cfg.UarmCfg.GatePrm GatePrm { get; set; }

        public string DisplayName { get; protected set; }
        /// <summary>
        /// Created once with the gate name and changed in place through set. It has no setter, so
        /// callers always see the same object with its latest code and text.
        /// </summary>
        public GateError LastError { get; }
        public string LastProcess { get; set; }

        public bool FlagInfo { get; set; } = false;

        /// <summary>
        /// Volatile, so the worker thread sees a stop request written by done on another thread;
        /// the wait loops and processZKPacket poll it.
        /// </summary>
        public volatile bool Terminate = false;
        public event updateStatus UpdateStatus = null;

        /// <summary>
        /// Инициализация полей и загрузка необходимых данных
        /// </summary>
        /// <param name="gate_name"></param>
        /// <param name="input_channel"></param>
        /// <param name="output_channel"></param>
        /// <param name="report_channel"></param>
        protected GateBase(uarm.Cfg.UarmCfg.GatePrm gate_parameters, string gate_name,
          IInputGateChannel input_channel, IOutputGateChannel output_channel, ReportChannel report_channel)
        {
            GatePrm = gate_parameters;
            GateName = gate_name;
            LastError = new GateError(gate_name);

            InputChannel = input_channel;
            OutputChannel = output_channel;
            this.ReportChannel = report_channel;

            // The mail sender is created only here, so changing GatePrm later does not turn
            // notification on or off.
            if (GatePrm.NotificationParameters.bSendOnError)
                MailSender = new MailSender(GatePrm.NotificationParameters, GatePrm.Name, /*bStrictUseSSLDefault:*/ false);
        }

        /// <summary>
        /// Запись сообщения в лог
        /// </summary>
        /// <param name="msgtype"></param>
        /// <param name="msg"></param>
        protected void printLog(LogMsgTypes msgtype, string msg)
        {
            ObvezaLog.Print(msgtype, GateName, msg);
        }
        protected void printLog(LogMsgTypes msgtype, string format, params object[] args)
        {
            ObvezaLog.PrintArgs(msgtype, GateName, format, args);
        }

        /// <summary>
        /// Инициализация шлюза
        /// </summary>
        /// <remarks>При ошибках передается исключение, которое обработчик отдает выше</remarks>
        public bool init()
        {
            LastProcess = "init";
            // Resets the error before initialize runs, so no error from an earlier run is left in
            // place.
            LastError.set(GateError.Code.E_SUCCESS, "???");

            // initialize is the subclass hook. When it returns false, Inited stays unset and no
            // Enter event is fired.
            if (!initialize())
            {
                printLog(ObvezaLog.MSG_ERROR, "Инициализация не выполнена. Шлюз запущен не будет.");
                return false;
            }
            else
            {
                printLog(ObvezaLog.MSG_INFO, "Инициализация завершена успешно.");
                GcsStatus.Inited = true;
                OnUpdateStatus(UpdateStatusReasons.Enter);
                return true;
            }
        }

        /// <summary>
        /// Конкретная реализация инициализации ресурсов -- поток ввода, вывода и т.п.
        /// </summary>
        /// <remarks>При ошибках передается исключение, которое обработчик отдает выше</remarks>
        public virtual bool initialize()
        {
            return true;
        }

        /// <summary>
        /// Валидация файла
        /// </summary>
        /// <param name="strFileName">файл для валидации</param>
        protected void validate(string strFileName)
        {
            if (IsValidate)
            {
                // Runs only when IsValidate is set; otherwise the file passes without validation
                // or a log line.
                uarmVal.ValidateFile(strFileName, null, Strong);
                printLog(ObvezaLog.MSG_DEBUG, "Валидация файла {0} проведена", strFileName);
            }
        }

        public void OnUpdateStatus(UpdateStatusReasons reason)
        {
            // Listeners get a null file name for events that are not tied to a file.
            UpdateStatus?.Invoke(reason, null);
        }
        public void OnUpdateStatus(UpdateStatusReasons reason, string filename)
        {
            UpdateStatus?.Invoke(reason, filename);
        }

        /// <summary>
        /// Возвращает признак, который указывает обработчик может пересылать сообщения приоритетного класса в прогресс
        /// </summary>
        /// <returns>Истина, если обработчик способен пересылать сообщения приоритетного класса</returns>
        public virtual bool IsPerformedVisible()
        {
            return false;
        }

        /// <summary>
        /// Запуск потока обработки
        /// </summary>
        public virtual int start()
        {
            LastProcess = "Запуск обработчика";
            printLog(ObvezaLog.MSG_INFO, LastProcess);
            // Each call makes a new thread named after the gate that runs processingThread; the
            // result is 0 in every case.
            GateHandlerThread = new Thread(new ThreadStart(this.processingThread));
            GateHandlerThread.Name = this.GateName;
            GateHandlerThread.Start();
            return 0;
        }

        /// <summary>
        /// Перезапуск потока обработки
        /// </summary>
        /// <remarks>
        /// Перезапускается только на остановленной создаваемой платформой .NET компоненте. 
        /// Если поток выполняется, то метод возвращает неошибочное значение
        /// </remarks>
        public virtual int restart()
        {
            // Expects start to have run, since it reads GateHandlerThread. A live thread is left
            // alone and 0 is returned.
            if (GateHandlerThread.IsAlive)
                return 0;

            LastProcess = "Перезапуск обработчика";
            printLog(ObvezaLog.MSG_INFO, LastProcess);

            // Terminate must be cleared before the new thread starts; otherwise the wait loops and
            // the packet loop would see the old stop request and return after their first step.
            Terminate = false;
            GateHandlerThread = new Thread(new ThreadStart(processingThread));
            GateHandlerThread.Name = GateName;
            GateHandlerThread.Start();

            return 0;
        }

        /// <summary>
        /// Остановка потока обработки
        /// </summary>
        public virtual void done()
        {
            // There is nothing to stop if start was never called.
            if (GateHandlerThread == null)
                return;

            // Set before waiting, so the worker can leave its loop by itself; AbortThread is the
            // fallback.
            Terminate = true;

            AbortThread();
        }

        protected void AbortThread()
        {
            printLog(ObvezaLog.MSG_INFO, "Ожидаем остановку потока");

            // Polls every 100 ms while pumping window messages. The limit is checked after each
            // sleep, so Abort first fires when nWaitLimit has counted down from 100 to 0, about
            // 101 sleeps or roughly ten seconds. Abort is then called again on each later pass
            // while the thread stays alive.
            int nWaitLimit = 100;
            do
            {
                // DoEvents processes pending window messages, so the calling window keeps
                // responding while done waits.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
                if (nWaitLimit-- <= 0 && GateHandlerThread.IsAlive)
                {
                    GateHandlerThread.Abort();
                    printLog(ObvezaLog.MSG_INFO, "Вызов GateHandlerThread.Abort()");
                }
            }
            while (GateHandlerThread.IsAlive);

            printLog(ObvezaLog.MSG_INFO, "Поток обработчика шлюза " + GateName + " остановлен");
        }

        protected virtual void processingThread()
        {
        }

        [Obsolete("При переходе на асинхронность следует использовать метод WaitForNextCycle")]
        protected void waitForNextCycle()
        {
            // Interval is counted down by one on each outer pass, and each pass sleeps ten 100 ms
            // slices. An Interval of 5 therefore waits about five seconds and fires five Step
            // events.
            GcsStatus.RemainingTime = GatePrm.pointInterface.Interval;

            do
            {
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(100);
                    // The break leaves only the inner loop; the outer condition then sees
                    // Terminate and ends the wait after this pass's decrement and Step event.
                    if (Terminate)
                    {
                        break;
                    }
                }
                GcsStatus.RemainingTime--;
                OnUpdateStatus(UpdateStatusReasons.Step);

            } while (!Terminate && GcsStatus.RemainingTime > 0);
        }

        protected async Task WaitForNextCycle(CancellationToken cancellationToken)
        {
            // Same countdown as waitForNextCycle, but with one awaited one-second delay per step.
            // The do-while always runs at least once, so an Interval of 0 still waits one second
            // and ends with RemainingTime at -1.
            GcsStatus.RemainingTime = GatePrm.pointInterface.Interval;

            do
            {
                // Cancelling the token makes the await throw TaskCanceledException, which reaches
                // the caller instead of a normal return.
                await Task.Delay(1000, cancellationToken);
                GcsStatus.RemainingTime--;
                OnUpdateStatus(UpdateStatusReasons.Step);

            } while (!Terminate && GcsStatus.RemainingTime > 0);
        }

        #region Обработка событий окна прогресса
        /// <summary>
        /// Событие входа в канал 
        /// </summary>
        /// <param name="filename"></param>
        public virtual void Enter(string filename)
        {
        }

        /// <summary>
        /// Событие выхода из канала из-за обнаружения ошибки
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="msg"></param>
        public virtual void Back(string filename, string msg)
        {
        }
        /// <summary>
        /// Empty by default, like Enter and Back; subclasses override these progress hooks.
        /// </summary>
        protected virtual void Leave(string fullFilename, bool processedStatus)
        {
        }
        #endregion
        #region Обработка папок и файлов ресурсов
        protected string GetResourceDirectory(string resource_uri, string resource_purpose)
        {
            // Unlike the folder resource header, which rethrows, this handler only logs the
            // invalid directory as fatal and records E_WRONG_DIR with the bad resource name in
            // LastError.
            DirectoryChecker directoryChecker = new DirectoryChecker(
                (DirectoryChecker.InvalidDirectoryException exception, string wrong_resource_name) =>
                {
                    printLog(ObvezaLog.MSG_FATAL, exception.Message);
                    LastError.set(GateError.Code.E_WRONG_DIR, wrong_resource_name);
                }
                );
            return directoryChecker.getResourceDirectory(resource_uri, resource_purpose, false);
        }
        #endregion

        /// <summary>
        /// Проверка КА и ЗК в файле конверта КА
        /// </summary>
        /// <param name="sig_envelope_stream">входной поток для конверта КА</param>
        /// <param name="zk_check_method">метод проверки ЗК</param>
        /// <param name="inputFilename">файл, из которого поставлен в очередь конверт КА</param>
        public void CheckSignFromClient(Stream sig_envelope_stream, ZKMethod zk_check_method, string inputFilename)
        {
            // Splits a KA envelope into a body file and a signature file under tmpDir, then hands
            // both to CheckSign; each step is recorded in the history level.
            new HistoryLevel("Проверка КА и ЗК в файле конверта КА " + inputFilename).
                DoAction((history)=> 
                {
                    history.record("Формирование имен временных файлов в каталоге " + tmpDir);
                    // The random suffix keeps the temporary names distinct when the same input
                    // file name is checked more than once, since both names share it and differ
                    // only in .obj and .ka.
                    string unique = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                    string tmp_document_filename = Path.Combine(tmpDir, Path.GetFileName(inputFilename) + "_" + unique + ".obj");
                    string tmp_signature_filename = Path.Combine(tmpDir, Path.GetFileName(inputFilename) + "_" + unique + ".ka");

                    using (new TempFile(tmp_document_filename))
                    using (new TempFile(tmp_signature_filename))
                    {
                        SigEnvelope sig_envelope = new SigEnvelope();

                        history.record("Создание файла для записи тела конверта КА (" + tmp_document_filename + ")");
                        // With FileShare.None and the using block, the body is fully written and
                        // the file closed before CheckSign reads it below.
                        using (FileStream document_stream = new FileStream(tmp_document_filename, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            sig_envelope.Object = document_stream;
                            history.record("Чтение файла конверта КА с сохранением тела конверта в файле " + tmp_document_filename);
                            sig_envelope.Load(sig_envelope_stream);
                            history.record("Проверка наличия КА");
                            // An empty KA is rejected as a format error before the signature file
                            // is written.
                            if (sig_envelope.KA.Length == 0)
                                throw new ProcessingException(ProcessingExceptionCodes.INVALID_KA_FORMAT, "Не найдено значение КА");
                            history.record("Запись КА в файл " + tmp_signature_filename);
                            File.WriteAllBytes(tmp_signature_filename, sig_envelope.KA);
                        }

                        // Runs after both temporary files are closed, but while their TempFile
                        // scopes are still open.
                        CheckSign(tmp_document_filename, tmp_signature_filename, zk_check_method);
                    }
                });
        }

        /// <summary>
        /// Проверка КА и ЗК в файле документа
        /// </summary>
        /// <param name="document_filename">файл документа</param>
        /// <param name="signature_filename">файл с контрольным аттрибутом документа</param>
        /// <param name="zk_check_method">метод проверки ЗК</param>
        public void CheckSign(string document_filename, string signature_filename, ZKMethod zk_check_method)
        {
            new HistoryLevel("Проверка КА и ЗК в файле документа " + document_filename).
                DoAction((history) =>
                {
                    history.record("Проверка КА (файл документа: " + document_filename + ", файл с КА: " + signature_filename + ")");
                    // The KA must be checked first: checkKA stores the signer subject in
                    // KACertificateInfo, which postCheck compares against the ZK signer.
                    checkKA(document_filename, signature_filename);

                    history.record(string.Format("Проверка ЗК (файл документа: {0}, метод проверки ЗК: {1})", document_filename, zk_check_method));
                    checkZK(document_filename, zk_check_method);
                });
        }

        #region Проверка КА
        /// <summary>
        /// Проверка КА файла
        /// </summary>
        /// <param name="strDatFileName">файл для проверки</param>
        /// <param name="strSgnFileName">сформированный для этого файла КА</param>
        private void checkKA(string strDatFileName, string strSgnFileName)
        {
            try
            {
                string strInFName = Path.GetFileName(strDatFileName);
                obveza.Sign.CertInfo inf;
                // Check fills inf with the signer's certificate details. Any failure from Check or
                // from CheckOids is rewrapped below, so callers see VALIDATION_KA_ERROR with the
                // original message rather than the OID error code.
                obveza.Sign.ObvezaSign.Sign.Check(strDatFileName, strSgnFileName, out inf);
                // Stored before the OID check, so it stays set even when CheckOids then throws.
                KACertificateInfo = inf.Subject;

                printLog(ObvezaLog.MSG_INFO, "{0}: КА проверен. Владелец <{1}>", strInFName, inf.Subject);
                CheckOids(MustKAOIDs, inf, ProcessingExceptionCodes.MISSING_OID_KA);
                printLog(ObvezaLog.MSG_DEBUG, "{0}: Проверка КА: OID проверен на соответствие регламенту: {1}", strInFName, inf.ReglamentKeyUsage);
            }
            catch (System.Exception ex)
            {                
                throw new ProcessingException(ProcessingExceptionCodes.VALIDATION_KA_ERROR, "Проверка КА: " + ex.Message);
            }
        }
        #endregion

        #region Проверка ЗК
        /// <summary>
        /// Проверка ЗК в зависимости от метода проверки
        /// </summary>
        /// <param name="strFileName">файл для проверки</param>
        /// <param name="pZKMethod">метод проверки</param>
        private void checkZK(string strFileName, ZKMethod pZKMethod)
        {
            // With CheckModeZK, the variant declared in the file must fit the configured one
            // before any signature is verified.
            if (CheckModeZK)
                checkZKMethod(strFileName, pZKMethod);

            switch (pZKMethod)
            {
                // Variant1 means no ZK is expected, so nothing is verified. The switch has no
                // default, so values outside the three variants also pass with no check.
                case ZKMethod.Variant1: //не формировать ЗК
                    break;
                case ZKMethod.Variant2: //формировать ЗК на пакет
                    checkZKWhole(strFileName);
                    break;
                case ZKMethod.Variant3: //формировать ЗК на каждое ЭС
                    checkZKEvery(strFileName);
                    break;
            }
        }
        /// <summary>
        /// Проверка ЗК на проверку xml-файла
        /// </summary>
        /// <param name="xe">проверяемый элемент файла</param>
        /// <param name="first_ed">является ли элемент первым</param>
        /// <param name="filename">проверяемый файл (для сообщений в журнале и ошибках)</param>
        private void checkZK(XmlElement xe, bool first_ed, string filename)
        {            
            try
            {
                using (MemoryStream bodyStream = new MemoryStream())
                {
                    Stream filterXmlStream = new MemoryStream();

                    // Only this element is serialized, so the transform sees a single ED rather
                    // than the whole packet.
                    XmlWriter xw = System.Xml.XmlWriter.Create(filterXmlStream);
                    xe.WriteTo(xw);
                    xw.Flush();

                    filterXmlStream.Seek(0, SeekOrigin.Begin);
                    // The transform writes its output to bodyStream and returns the ZK attachments
                    // it found. Only the first attachment is verified, against the bytes in
                    // bodyStream.
                    List<byte[]> attachments = Transformator.SAX1.transform(filterXmlStream, bodyStream);
                    if (attachments.Count == 0)
                        throw new ProcessingException(ProcessingExceptionCodes.INVALID_ZK_FORMAT, "ЗК отсутствует в ЭС");

                    CertInfo inf = default(CertInfo);
                    obveza.Sign.ObvezaSign.Sign.Check(bodyStream.ToArray(), attachments[0], out inf);
                    postCheck(inf, filename, first_check: first_ed);
                }
            }
            catch (System.Exception ex)
            {
                // Wraps with ex itself, so the message carries the full exception text with type
                // and stack trace, unlike checkKA, which uses only ex.Message.
                throw new ProcessingException(ProcessingExceptionCodes.VALIDATION_ZK_ERROR, "Проверка ЗК: " + ex);
            }
        }
        /// <summary>
        /// Проверка соответствия варианта защиты конверта КА настройкам
        /// </summary>
        /// <param name="strFileName">проверяемый файл</param>
        /// <param name="pZKMethod">метод защиты из настроек</param>
        private void checkZKMethod(string strFileName, ZKMethod pZKMethod)
        {
            new HistoryLevel("Проверка варианта защиты конверта КА, загруженного из файла " + strFileName).
                DoAction((history) => 
                {
                    history.record("Загрузка тела конверта КА из файла " + strFileName + " и построение структуры xml-документа");
                    XmlDocument doc = LoadXmlDocument(strFileName);
                    history.record("Определение варианта защиты конверта КА");
                    ZKSignedXmlElement zkSignedElement = new ZKSignedXmlElement(doc.DocumentElement);
                    // A content type that the checker does not recognize skips the variant check
                    // entirely.
                    if (zkSignedElement.hasUnknownContentType())
                        return;
                    ZKMethod method = zkSignedElement.getZKMethod();
                    history.record("Проверка соответствия варианта защиты конверта КА настройкам");

                    // For a packet, the declared variant must equal the configured one exactly;
                    // for example, a configured Variant3 with a packet marked Variant2 throws.
                    if (zkSignedElement.ContentType == ZKSignedXmlElement.NodeContentType.Packet &&
                        method != pZKMethod)
                        throwIncorrectZKMethod(pZKMethod, method);

                    // For a single document, only the presence of a ZK matters. Variant2 and
                    // Variant3 are accepted for each other, but Variant1 on one side with any
                    // other variant on the other throws; for example, a configured Variant1 with a
                    // signed document throws.
                    if (zkSignedElement.ContentType == ZKSignedXmlElement.NodeContentType.Single &&
                        ((method == ZKMethod.Variant1 && pZKMethod != ZKMethod.Variant1) ||
                        (method != ZKMethod.Variant1 && pZKMethod == ZKMethod.Variant1)))
                    { 
                        throwIncorrectZKMethod(pZKMethod, method);
                    }
                });
        }
        private void throwIncorrectZKMethod(ZKMethod pZKMethod, ZKMethod zkMethod)
        {
            throw new ProcessingException(
                ProcessingExceptionCodes.VALIDATION_ZK_ERROR,
                "Несоответствие варианта защиты: требуется " + GetZKMethod(pZKMethod) +
                ", получили " + GetZKMethod(zkMethod));
        }
        /// <summary>
        /// Проверка ЗК на весь файл (ПД или пакет)
        /// </summary>
        /// <param name="filename">проверяемый файл</param>
        private void checkZKWhole(string filename)
        {
            new HistoryLevel("Проверка ЗК на одиночный документ (или на весь пакет), загруженный из файла " + filename).
                DoAction((history) =>
                {
                    history.record("Формирование имен временных файлов в каталоге " + tmpDir);
                    string trnFileName = Path.Combine(tmpDir, Path.GetFileName(filename) + ".trn");
                    string zkFileName = Path.Combine(tmpDir, Path.GetFileName(filename) + ".zk");
                    using (new TempFile(trnFileName))
                    using (new TempFile(zkFileName))
                    {
                        history.record("Формирование трансформы, сохранение в файл " + trnFileName);
                        List<byte[]> zk_attachments = Transformator.SAX1.transform(filename, trnFileName);
                        // Exactly one ZK is accepted; zero and more than one are both format
                        // errors.
                        if (zk_attachments.Count == 0)
                            throw new ProcessingException(ProcessingExceptionCodes.INVALID_ZK_FORMAT, "Не найдено значение ЗК");
                        if (zk_attachments.Count > 1)
                            throw new ProcessingException(ProcessingExceptionCodes.INVALID_ZK_FORMAT, "Более одного значения ЗК");
                        byte[] zk_attachment = zk_attachments[0];
                        history.record("Сохранение ЗК в файл " + zkFileName);
                        File.WriteAllBytes(zkFileName, zk_attachment);

                        history.record("Проверка ЗК (файл трансформы - " + trnFileName + ", файл ЗК - " + zkFileName + ")");
                        CertInfo inf;
                        obveza.Sign.ObvezaSign.Sign.Check(trnFileName, zkFileName, out inf);
                        // first_check defaults to true, so a whole-file check logs its result at
                        // INFO.
                        postCheck(inf, filename);
                    }
                });
        }
        /// <summary>
        /// Проверка ЗК на каждый документ
        /// </summary>
        /// <param name="filename">проверяемый файл</param>
        private void checkZKEvery(string filename)
        {
            new HistoryLevel("Проверка ЗК на каждый документ, загруженный из файла " + filename).
                DoAction((history) =>
                {
                    history.record("Извлечение типа документа из файла");
                    // DocInquirer reads the type from the file itself, independent of the
                    // configured variant.
                    DocInfo docInfo = DocInquirer.GetFileInfo(filename);
                    // A single ED is checked as a whole; a packet goes the per-ED path.
                    if (docInfo.docType != DocTypes.Packet)
                    {
                        history.record("Проверка ЗК одиночного документа");
                        checkZKWhole(filename);
                    }
                    else
                    {
                        history.record("Проверка ЗК каждого документа пакета");

                        // A nested HistoryLevel gives the per-ED records their own level under
                        // this one.
                        new HistoryLevel("Проверка ЗК на каждый документ пакета, загруженного из файла " + filename).
                            DoAction((localHistory) =>
                            {
                                processZKPacket(localHistory, filename);
                            });
                    }
                });
        }
        /// <summary>
        /// Checks each ED child of the packet root in document order. The first ED without a
        /// signature stops the whole packet with INVALID_ZK_FORMAT, so EDs after it are not
        /// checked.
        /// </summary>
        private void processZKPacket(HistoryLevel history, string filename)
        {
            int edNo = 0;
            bool first_check = true;
            System.Xml.XmlDocument xd;

            history.record("Загрузка документа в xml-контейнер");
            xd = LoadXmlDocument(filename);

            foreach (XmlElement xe in xd.DocumentElement.ChildNodes)
            {
                // IndexOf equal to 0 selects children whose local name starts with ED; other
                // children are skipped without a check.
                if (xe.LocalName.IndexOf("ED") == 0)
                {
                    // An ED counts as signed when its first child's local name contains SigValue.
                    // edNo counts only the EDs checked, so for a packet of three signed EDs the
                    // final log line reports 3.
                    if (xe.FirstChild != null && xe.FirstChild.LocalName.Contains("SigValue"))
                    {
                        history.record(string.Format("Проверка ЗК документа пакета № {0}", edNo));
                        checkZK(xe, first_check, filename);
                        edNo++;
                        // Only the first ED logs its ZK result at INFO; the rest log at DEBUG.
                        first_check = false;
                    }
                    else
                    {
                        history.record(string.Format("Извлечение информации о документе пакета № {0} для формирования сообщения об отсутствии ЗК", edNo));
                        LastError.set(GetZkPacketErrorText(xe));
                        throw new ProcessingException(ProcessingExceptionCodes.INVALID_ZK_FORMAT, LastError.ErrorText);
                    }
                }

                // A stop request ends the loop early. The count logged below then covers only the
                // EDs checked so far, and no exception is raised for the rest.
                if (Terminate)
                {
                    break;
                }
            }

            printLog(ObvezaLog.MSG_INFO, "{0}: Проверено ЗК <{1}>", filename, edNo);
        }
        private string GetZkPacketErrorText(XmlElement xmlElement)
        {
            DocInfo docInfo = DocInquirer.GetInfo(xmlElement);
            // For an unrecognized document, up to the first 100 characters of its text are used;
            // an ED with 40 characters of text contributes all 40. Otherwise author, date and
            // number are joined with commas.
            return "Док-т не содержит ЗК. " + ((docInfo.docType == DocTypes.Unknown) ?
                xmlElement.InnerText.Substring(0, Math.Min(100, xmlElement.InnerText.Length)) :
                docInfo.EDAuthor + ", " + docInfo.EDDate + ", " + docInfo.EDNo);
        }
        private System.Xml.XmlDocument LoadXmlDocument(string filename)
        {
            XmlDocument xd = new System.Xml.XmlDocument();
            xd.Load(filename);
            return xd;
        }
        private void postCheck(CertInfo inf, string inputFilename, bool first_check = true)
        {
            printLog(first_check ? ObvezaLog.MSG_INFO : ObvezaLog.MSG_DEBUG, "{0}: ЗК проверен. Владелец <{1}>", Path.GetFileName(inputFilename), inf.Subject);

            // A ZK signed by the same subject as the KA is rejected. This relies on checkKA having
            // set KACertificateInfo for the same file.
            if (inf.Subject == KACertificateInfo)
            {
                LastError.set(GateError.Code.E_WRONG_OID, "???");
                throw new ProcessingException(ProcessingExceptionCodes.SENDER_RECEIVER_OIDS_MATCH, "КА и ЗК сформированы на одном ключе");
            }

            CheckOids(MustZKOIDs, inf, ProcessingExceptionCodes.MISSING_OID_ZK);
            printLog(ObvezaLog.MSG_DEBUG, "{0}: Проверка ЗК: OID проверен на соответствие регламенту: {1}", Path.GetFileName(inputFilename), inf.ReglamentKeyUsage);
        }
        
        /// <summary>
        /// Maps a variant to the text used in mismatch messages; any other value yields ??.
        /// </summary>
        public static string GetZKMethod(ZKMethod pZKMethod)
        {
            switch (pZKMethod)
            {
                case ZKMethod.Variant1:
                    return "Вариант 1 - не формировать ЗК";
                case ZKMethod.Variant2:
                    return "Вариант 2 - ЗК на весь пакет";
                case ZKMethod.Variant3:
                    return "Вариант 3 - ЗК на каждое ЭС";
                default:
                    return "??";
            }
        }

        #endregion

        #region Проверка OID
        private void CheckOids(string[] oids, CertInfo certInfo, string errorCode)
        {
            // The required-OID test runs only when both arrays are non-empty, and throws when no
            // certificate key usage matches any required OID. For example, required A and B with a
            // certificate listing only C fails, while a null required list skips the test.
            if (CheckArrayForLength(oids) && CheckArrayForLength(certInfo.KeyUsage) && !Comparator.FindAny(certInfo.KeyUsage, oids))
            {
                LastError.set(GateError.Code.E_WRONG_OID, "???");
                throw new ProcessingException(errorCode, LastError.ErrorText);
            }
            // The regulation check runs every time: the certificate's ReglamentKeyUsage must be
            // one of OidConst.ReglamentOID.
            if (!Array.Exists(OidConst.ReglamentOID, el => el == certInfo.ReglamentKeyUsage))
            {
                LastError.set(GateError.Code.E_WRONG_KEY_USAGE, "???");
                throw new ProcessingException(errorCode, LastError.ErrorText);
            }
        }
        private bool CheckArrayForLength(string[] array)
        {
            return ((array != null) && (array.Length > 0));
        }
        #endregion

        #region Обработка ошибок

        /// <summary>
        /// Used when the handler must stop. It logs the exception twice, first as full text and
        /// then as message plus stack trace, dumps the history report, marks the status stopped and
        /// failed, and mails the error when enabled.
        /// </summary>
        protected void PerformTerminatingException(Exception error)
        {
            new HistoryLevel("Обработка ошибки, после которой обработчик должен быть остановлен").
                DoAction((history) =>
                {
                    printLog(ObvezaLog.MSG_FATAL, "Поток не работает - Ошибка: {0}", error.ToString());
                    printLog(ObvezaLog.MSG_FATAL, "{0} - {1}", error.Message, error.StackTrace);
                    // Report entries recorded on this thread are logged at INFO and entries from
                    // other threads at DEBUG.
                    string main_thread_id = Thread.CurrentThread.ManagedThreadId.ToString();
                    history.record("Запись отчета об ошибке в протокол");
                    System.Collections.Generic.List<AHistoryItem> report = HistoryLevel.report(null);
                    foreach (AHistoryItem item in report)
                    {
                        LogMsgTypes msgtype = (item.ThreadId == main_thread_id) ? ObvezaLog.MSG_INFO : ObvezaLog.MSG_DEBUG;
                        printLog(msgtype, item.ToString());
                    }
                    history.record("Изменение состояний и счетчиков на панели шлюза");
                    // Marks the gate stopped with an error and fires Stop, so listeners get the
                    // failure text from the status.
                    GcsStatus.Stop = true;
                    GcsStatus.Error = true;
                    GcsStatus.LastError = error.Message;
                    OnUpdateStatus(UpdateStatusReasons.Stop);

                    // The flag is checked here, and sendErrorMessageOnEmail also needs MailSender,
                    // which exists only if the flag was set at construction.
                    if (GatePrm.NotificationParameters.bSendOnError)
                    {
                        history.record("Формирование файла с сообщением об ошибке");
                        sendErrorMessageOnEmail(GateName + ". Поток не работает.", error.ToString());
                    }
                });
        }


        protected virtual void ProcessError(System.Exception error)
        {
        }
        protected virtual void ProcessError(ExceptionFileInfo exceptionFileInfo)
        {
        }
        /// <summary>
        /// Сформировать структуру выходного сообщения зная параметры шлюза и имя файла с сообщением
        /// </summary>
        /// <param name="fullFilename"></param>
        /// <returns></returns>
        public AOutcomingMessage MakeItemForOut(string fullFilename)
        {
            AOutcomingMessage item_for_out;

            UarmCfg.GatePrm gp = GatePrm;
            // An SVK source with the INFO format marker gets an InfoToSvkMessage built from
            // gp.envelope; any other output gets a plain OutcomingMessage.
            if ((this.OutputChannel.Output is ASvkSource) && (gp.SvkParameters.FormatMarker == "INFO"))
                item_for_out = new InfoToSvkMessage(gp.envelope);
            else
                item_for_out = new OutcomingMessage();

            // The data stays in the file: Id holds the full path and Filename the bare name.
            item_for_out.DataInFile = true;
            item_for_out.Id = fullFilename;
            item_for_out.Filename = Path.GetFileName(fullFilename);
            item_for_out.Format = gp.SvkParameters.FormatMarker;

            return item_for_out;
        }

        public static string MakeFolderName(string filename)
        {
            string name = filename;
            new HistoryLevel("Удаление некорректных символов из имени файла " + filename).
                DoAction((_) =>
                {
                    // Each character that Path.GetInvalidFileNameChars reports is replaced with an
                    // underscore; on Windows, a:b*c becomes a_b_c.
                    foreach (char c in Path.GetInvalidFileNameChars())
                    {
                        name = name.Replace(c, '_');
                    }
                });
            return name;
        }

        public void MakeErrorFile(ExceptionFileInfo exceptionFileInfo)
        {
            string filename = exceptionFileInfo.Filename;
            // Id carries the name with .rpt appended, while Filename keeps the original name.
            string err_file_name = filename + ".rpt";
            string report = exceptionFileInfo.MakeErrorString();

            OutcomingMessage message = new OutcomingMessage();
            message.DataInFile = false;
            message.Id = err_file_name;
            message.Filename = filename;
            // Encoding here resolves to the static System.Text.Encoding.Unicode, so the report is
            // sent as UTF-16 bytes, not in the class's Encoding property.
            message.Data = Encoding.Unicode.GetBytes(report.ToCharArray());
            message.Format = "ERRMSG";

            ASendResult send_result = this.ReportChannel.sendErrorMessage(message);
            // When the send returns a message, it is logged in addition to the placement line.
            if (send_result.Msg != null)
                printLog(ObvezaLog.MSG_INFO, "{0}: {1}", filename, send_result.Msg);
            printLog(ObvezaLog.MSG_INFO, "{0}: Сообщение об ошибке помещено в ресурс ({1})" + send_result.getIdLogString(), filename, this.ReportChannel.ErrorMessagesDestination);
        }
        public void CopyToError(ExceptionFileInfo exceptionFileInfo)
        {
            string filename = exceptionFileInfo.FullFilename;
            new HistoryLevel("Передача файла " + filename + " в ресурс обработчика для ошибочных сообщений", exceptionFileInfo).
                DoAction((history) =>
                {
                    history.record("Заполнение полей транспортного контейнера");

                    // The file goes by path with DataInFile set, under the format marker ERROR.
                    OutcomingMessage item_for_out = new OutcomingMessage();
                    item_for_out.DataInFile = true;
                    item_for_out.Id = filename;
                    item_for_out.Filename = Path.GetFileName(filename);
                    item_for_out.Format = "ERROR";

                    history.record("Помещение сообщения в ресурс для забракованных сообщений");
                    ASendResult send_result = this.ReportChannel.sendError(item_for_out);
                    ReportSendResult(send_result, "ресурс забракованных", this.ReportChannel.ErrorsDestination, filename);

                    history.record("Удаление файла " + filename + " после обработки");
                    // Deletion comes after sendError, so if sending throws, the rest of this
                    // action does not run and the file is not deleted.
                    exceptionFileInfo.DeleteExistFile(filename);
                });
        }

        void ReportSendResult(ASendResult send_result, string destination_name, string destination, string filename)
        {
            // A non-empty message from the send replaces the generic placement line, so only one
            // of the two is logged.
            if (!string.IsNullOrEmpty(send_result.Msg))
                printLog(ObvezaLog.MSG_INFO, "{0}: {1}", filename, send_result.Msg);
            else
                printLog(ObvezaLog.MSG_INFO, "{0}: Файл помещен в {1} ({2})" + send_result.getIdLogString(), Path.GetFileName(filename), destination_name, destination);
        }

        #endregion
    }
}
