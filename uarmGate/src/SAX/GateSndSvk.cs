/*
 * Moves messages that wait in the prepared-messages folder on to the output channel of the central
 * bank connection, working through one listing of the input per cycle and processing its items in
 * parallel. processingThread loops until Terminate is set: it browses the input, passes the list
 * to ProcessList, and pauses unless the whole list was worked through. ProcessList runs
 * processItem for each item and stops the parallel loop when an item returns false. processItem
 * first checks that the file opens, then calls Enter, copies INFO items to the info resource and
 * all other items to Out under a subfolder from DefineSubfolderName, and finally calls Leave. A
 * ProcessingException is routed to ProcessError, which reports the failure, moves the file out of
 * the input and calls Leave with false. The shared _cycleCounter is reset after each successful
 * copy and stepped down after a failed Out copy when StopSendOnError is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using obveza.Logs;
using obveza.Sign;
using obveza.Transport;
using obveza.Ufebs;
using obveza.Ufebs.Envelope;

using uarm.Common.Tools;

using uarm.Cfg;

namespace uarm.Gate.SAX
{
    /// <summary>
    /// Runs as the sender handler of a processing point, which also hands this instance to the
    /// GateSnd preparer.
    /// </summary>
    public class GateSndSvk : ParallelProcessing
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="gate_parameters">Параметры точки обмена</param>
        /// <param name="snd_folder">Каталог с подготовленными к отправке сообщениями</param>
        /// <param name="cbr_connection">Соединение с ПС БР</param>
        public GateSndSvk(Cfg.UarmCfg.GatePrm gate_parameters,
            PreparedMessagesFolder snd_folder, CentralBankGateConnection cbr_connection)
        : base(gate_parameters, gate_parameters?.Name + "-snd", snd_folder, cbr_connection.OutputChannel, cbr_connection.ReportChannel)
        {
            // The counter starts at SendCountCycle. processItem resets it after each successful
            // copy and lowers it by one step after a failed Out copy when StopSendOnError is on.
            _cycleCounter = new DownCounter((uint)GatePrm.SvkParameters.SendCountCycle);
        }

        #region ГосСУФР - Гейт Сдать

        /// <summary>
        /// Обработка события.
        /// Выставление актуальных значений в панели состояния.
        /// </summary>
        protected override void Leave(string fullFilename, bool processedStatus)
        {
            // NotPerformed is decremented only for a named file that was processed successfully;
            // ProcessError passes false, so a failed file leaves the counter unchanged.
            if (fullFilename != null && processedStatus)
                Status.NotPerformed.dec();

            // Called after the counter update, so the base class sees the panel state already
            // adjusted.
            base.Leave(fullFilename, processedStatus);
        }
        #endregion

        #region gateInterface

        /// <summary>
        /// Инициализация обработчика
        /// </summary>
        /// <returns></returns>
        public override bool initialize()
        {
            // The return value below compares LastError with NoError, so the error is cleared
            // first; only errors set during this initialization then decide the result.
            LastError.set(GateError.Code.NoError, "???");

            DisplayName = GatePrm.Name + "-передача";

            new HistoryLevel("Инициализация обработчика сообщений " + DisplayName)
            .DoAction(history =>
            {
                printLog(LogMsgTypes.TYPE_LOG, @"Инициализация. Проверка параметров запуска");

                // Установка параметров перезаписи файлов
                OutputChannel.Overwrite = GatePrm.pointInterface.OutOverwrite;

                // каталог для временных файлов
                var gate_name = MakeFolderName(GateName);
                // Temporary files go to a subfolder of the common Tmp directory whose name is
                // built from GateName by MakeFolderName.
                tmpDir = Path.Combine(UarmCfg.Directories.Common.Tmp, gate_name);
                // The folder is created only when it is missing, so repeated initialization reuses
                // it.
                if (!Directory.Exists(tmpDir))
                    Directory.CreateDirectory(tmpDir);

                printLog(LogMsgTypes.TYPE_LOG, @"Каталог временных файлов: {0}", tmpDir);

                // запись информации в протокол
                InputChannel.writeToLog(GateName);
                OutputChannel.writeToLog(GateName);
            });

            return LastError.ErrorCode == GateError.Code.NoError;
        }

        /// <summary>
        /// True - результаты обработки попадают в очередь для отправки
        /// false - ответные сообщения не порождаются
        /// </summary>
        /// <returns></returns>
        public override bool IsPerformedVisible()
        {
            return true;
        }

        /// <summary>
        /// Сброс счетчика циклов
        /// </summary>
        private void reinitCycleCounter()
        {
            _cycleCounter?.reinit();
        }

        #endregion

        #region gate

        /// <summary>
        /// Поток обработки. Обработка очереди сообщений
        /// </summary>
        protected override void processingThread()
        {
            new HistoryLevel("Обработчик сообщений " + DisplayName)
             .DoAction(_ =>
             {
                 printLog(LogMsgTypes.TYPE_LOG, @"Запуск.");

                // Both flags are cleared before the INIT status update, so the panel does not show
                // a stop or error left over from an earlier run.
                GcsStatus.Stop = false;
                 GcsStatus.Error = false;

                 OnUpdateStatus(UpdateStatusReasons.INIT);

                 try
                 {
                     try
                     {
                         // сброс счетчика циклов
                         reinitCycleCounter();

                         // A do-while loop runs the body at least once, even if Terminate is
                         // already set when the thread starts.
                         do
                         {
                             // получить список сообщений
                             new HistoryLevel("Цикл обработки сообщений")
                             .DoAction(cycle_history =>
                             {
                                List<SourceItem> items = null;
                                 try
                                 {
                                     cycle_history.record("Получение списка сообщений");

                                     // The cast requires a buffered receiver; if the input is of
                                     // another type, the cast throws, and the handler below
                                     // reports that exception like a listing error.
                                     items = ((IBufferedMessageReceiver)InputChannel.Input).browse();
                                 }
                                 catch (Exception ex)
                                 {
                                     // фиксация ошибки получения списка
                                     GcsStatus.Error = true;
                                     GcsStatus.LastError = ex.Message;
                                 }

                                 // termWaiting stays false when the listing failed, so the loop
                                 // then pauses instead of immediately retrying.
                                 var termWaiting = false;
                                 cycle_history.record("Обработка списка сообщений");
                                 // After a listing error items stays null and nothing is
                                 // processed this cycle; the error light stays on until cleared.
                                 if (items != null)
                                 {
                                     // ProcessList returns true only when every item was worked
                                     // through. With 5 items processed without a stop it returns
                                     // true and the next listing starts at once; an empty list or
                                     // a stopped loop returns false.
                                     termWaiting = ProcessList(items);
                                 }

                                 // The pause is skipped only after a fully completed list, so a
                                 // steady stream of messages is drained without delay between
                                 // batches.
                                 if (termWaiting == false)
                                 {
                                     cycle_history.record("Пауза перед следующей порцией сообщений");
                                     waitForNextCycle();
                                 }
                             });


                         } while (!Terminate);

                     }
                     catch (Exception ex)
                     {
                         // An exception that reaches this point has already left the do-while
                         // loop, so the sending thread ends after reporting it.
                         this.PerformTerminatingException(ex);
                         obveza.Tools.Alert.Show(this.GateName, ex.ToString());
                     }
                 }
                 finally
                 {
                     printLog(LogMsgTypes.TYPE_LOG, @"Поток отправки завершён");
                 }
             });
        }

        /// <summary>
        /// Обработка списка сообщений
        /// </summary>
        /// <param name="items"></param>
        protected override bool ProcessList(List<SourceItem> items)
        {
            // результат просмотра списка - остановлен или нет
            bool completed = false;

            // сообщения не обработаны, считается вид ошибки
            if (items.Count == 0)
                return completed;

            // Parallel.ForEach with _parallelOptions decides how many items run at once; when
            // those options are cancelled, the loop throws OperationCanceledException.
            try
            {
                // IsCompleted is false when loopState.Stop was called. For example, if the 3rd of
                // 10 items returns false, items not yet started are skipped and the result is
                // false.
                completed = Parallel.ForEach(items, _parallelOptions, (item, loopState) =>
                {
                    // смотрим один вариант
                    var message = item;
                    try
                    {
                        // просматриваем неотправленное
                        // сообщение
                        // если Gate остановлен, то следует 
                        // досрочно закончить обработку
                        if (!processItem(message))
                            loopState.Stop();
                    }
                    catch (Exception ex)
                    {
                        // An exception from one item is reported but does not stop the parallel
                        // loop, so the other items are still processed.
                        this.PerformTerminatingException(ex);
                        obveza.Tools.Alert.Show(this.GateName, ex.ToString());

                    }
                }).IsCompleted;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged as a stop of the handler, and completed stays false, so
                // the caller pauses before the next cycle.
                ObvezaLog.Print(LogMsgTypes.TYPE_LOG, "Остановка обработчика " + GateName, @"Обработчик " + GateName + " остановлен");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Any other exception is printed to the console and rethrown to the caller.
                throw;
            }


            return completed;
        }

        /// <summary>
        /// Обработка сообщения на отправку
        /// </summary>
        /// <param name="message"></param>
        /// <returns>true - обработка выполнена</returns>
        private bool processItem(SourceItem message)
        {
            // A fresh info object per item keeps the parallel items from sharing file state.
            GateSndSvkProcessingFileInfo processingFileinfo = new(this);

            // The result starts as true, so an item whose data cannot be read returns true at the
            // early exit below and does not stop the loop.
            bool isItemProcessed = true;

            new HistoryLevel("Обработка элемента списка сообщений, подготовленных к отправке в ЦОИ", processingFileinfo)
            .DoAction(history =>
            {
                try
                {
                    history.record("Получение данных сообщения");
                    if (!processingFileinfo.GetItemData(message, out _))
                        return;

                    history.record($"Попытка открыть файл сообщения ({processingFileinfo.FullFilename})");
                    // The file is opened only to check that it can be opened and is closed right
                    // away. Failure returns false, which stops the parallel loop in ProcessList
                    // for this cycle.
                    using (var fs = processingFileinfo.TryOpenFile(LastError))
                    {
                        if (fs == null)
                        {
                            printLog(LogMsgTypes.TYPE_ERROR_MORE, LastError.ErrorText);
                            isItemProcessed = false;
                            return;
                        }
                    }

                    // Изменение счетчиков и состояний на панели шлюза
                    history.record($"Изменение счетчиков и состояний на панели шлюза перед обработкой файла {processingFileinfo.Filename})");
                    // Enter is called only after the open check, so the panel counts only files
                    // that can be read.
                    Enter(processingFileinfo.Filename);

                    history.record($"Начало обработки файла {processingFileinfo.Filename}");
                    // Items marked with the INFO format skip the envelope check and go to the info
                    // resource.
                    if (message.Format == "INFO")
                    {
                        printLog(LogMsgTypes.TYPE_LOG, @"ЭС с маркером формата INFO.");

                        // копирование в InfoOut
                        if (processingFileinfo.CopyToInfo())
                            _cycleCounter.reinit();
                    }
                    else
                    {

                        // Reads the SOAP envelope to choose the Out subfolder; a file that is not
                        // a SOAP envelope throws a ProcessingException and goes to ProcessError.
                        DefineSubfolderName(processingFileinfo);

                        // копирование в Out
                        if (processingFileinfo.CopyToOut())
                            _cycleCounter.reinit();
                        else
                        {
                            // A failed Out copy lowers the cycle counter only when StopSendOnError
                            // is set; the item returns false in both cases.
                            if (GatePrm.SvkParameters.StopSendOnError)
                                _cycleCounter.minusOneStep();

                            isItemProcessed = false;
                            return;
                        }
                    }

                    // Изменение счетчиков и состояний на панели шлюза
                    history.record($"Изменение счетчиков и состояний на панели шлюза после обработки файла {processingFileinfo.Filename})");
                    // Reached after a successful Out copy or after the INFO branch; the INFO
                    // branch gets here whatever CopyToInfo returned.
                    Leave(processingFileinfo.Filename, processedStatus: true);
                }
                catch (ProcessingException px)
                {
                    // The message, the exception and the file info are bundled for ProcessError;
                    // returning false then stops the parallel loop.
                    ProcessError(new ExceptionFileInfo(message, px, processingFileinfo));

                    isItemProcessed = false;
                }
            });

            return isItemProcessed;
        }

        /// <summary>
        /// Определить имя подкаталога для отправляемого файла
        /// </summary>
        /// <param name="processingInfo"></param>
        /// <exception cref="ProcessingException"></exception>
        private void DefineSubfolderName(GateSndSvkProcessingFileInfo processingInfo)
        {
            new HistoryLevel("Определение имени подкаталога для выгрузки файла конверта SOAP", processingInfo)
            .DoAction(history =>
            {
                var fullpath = processingInfo.FullFilename;

                // читаем файл
                history.record($"Попытка открыть файл служебного конверта ({fullpath})");
                // The file is opened again here. If it cannot be opened, OutSubDir is set to null
                // and no envelope is read.
                using (var fs = processingInfo.TryOpenFile(LastError))
                {
                    if (fs == null)
                    {
                        printLog(LogMsgTypes.TYPE_ERROR_MORE, LastError.ErrorText);
                        processingInfo.OutSubDir = null;
                        return;
                    }


                    // DocInquirer classifies the stream, and any type other than a SOAP envelope
                    // is rejected before the envelope is parsed.
                    history.record($"Получение информации о содержимом файла");

                    // определяем тип файла
                    DocInfo docInfo = DocInquirer.GetStreamInfo(fs);

                    // проверяем тип файла
                    if (!DocType.IsSOAP(docInfo.docType))
                        throw new ProcessingException(ProcessingExceptionCodes.UKNOWN_FORMAT, "Файл недопустимого типа. Ожидается сообщение в служебном конверте");

                    SoapEnvelope env = new SoapEnvelope();
                    env.Read(fs);

                    history.record($"Определение имени подкаталога для выгрузки файла конверта SOAP");
                    // OutSplitAuthor uses the envelope's DocAuthor value unchanged as the
                    // subfolder name.
                    if (GatePrm.pointInterface.OutSplitAuthor)
                    {
                        history.record($"Получение имени подкаталога из поля DocInfo13.DocAuthor служебного конверта ({env.DocInfo13.DocAuthor})");

                        // Задаем имя подкаталога из поля DocInfo13.DocAuthor служебного конверта
                        processingInfo.OutSubDir = env.DocInfo13.DocAuthor;
                    }

                    // Checked after the author rule, so when both flags are set the recipient
                    // address wins. When neither flag is set, OutSubDir is left as it was.
                    if (GatePrm.pointInterface.OutSplitTo)
                    {
                        history.record($"Получение имени подкаталога из адреса получателя ({env.MessageInfo13.To_asString})");

                        // Задаем имя подкаталога из адреса получателя
                        processingInfo.OutSubDir = MakeFolderName(env.MessageInfo13.To_asString);
                    }
                }
            });
        }

        /// <summary>
        /// В случае обнаружения ошибок при обработке файлов
        /// перемещает файлы в каталоги ошибок
        /// </summary>
        /// <param name="exceptionFileInfo">Информация об обработанном файле и ошибке</param>
        protected override void ProcessError(ExceptionFileInfo exceptionFileInfo)
        {
            // Called from processItem for each ProcessingException; it logs the failure, updates
            // the status bar, moves the file, optionally writes an error file and sends an email,
            // then updates the panel.
            new HistoryLevel("Регистрация ошибки обработки сообщения", exceptionFileInfo)
            .DoAction(history =>
            {
                printLog(LogMsgTypes.TYPE_ERROR, @"{0}: {1}", exceptionFileInfo.Filename, exceptionFileInfo.Exception.ToString());

                history.record("Запись отчета об ошибке в протокол");
                // TYPE_LOG - основная информация
                // TYPE_LOG_MORE - расширенная информация
                var lastReport = HistoryLevel.report(exceptionFileInfo.Id);
                foreach (var item in lastReport)
                {
                    // Entries recorded under this file's Id are logged at the main level; entries
                    // with any other id go to the extended level.
                    var type = (item.ThreadId == exceptionFileInfo.Id) ? LogMsgTypes.TYPE_LOG : LogMsgTypes.TYPE_LOG_MORE;
                    printLog(
                        type,
                        item.ToString());
                }

                // ошибка в статус-баре
                GcsStatus.Error = true;
                // The error flag stays set until processingThread clears it at its next start.
                GcsStatus.LastError = exceptionFileInfo.Exception.Message;

                // The file goes to the rejected resource and leaves the input, as in GateSnd.
                CopyToError(exceptionFileInfo);
                // Copying to the error resource comes before deleting from the input, so the file
                // still exists when it is copied.
                InputChannel.Input.Delete(exceptionFileInfo.Item);

                // Формирование файла с сообщением об ошибке
                if (GatePrm.pointInterface.MakeErrMsg)
                {
                    history.record($"Формирование файла с сообщением об ошибке");
                    // Records the destination of error files in the history of this file.
                    history.record($"Файл перемещен в директорию {ReportChannel.ErrorsDestination}");

                    MakeErrorFile(exceptionFileInfo);
                }

                // отправка сообщения об ошибке по email
                if (GatePrm.NotificationParameters.bSendOnError)
                {
                    history.record($"Отправка сообщения об ошибке на e-mail");

                    sendErrorMessageOnEmail(
                        GateName + ". Ошибка обработки.",
                        exceptionFileInfo.MakeErrorString());
                }

                // статусбар
                history.record($"Изменение состояний и счетчиков на панели шлюза");
                // Passing false keeps the NotPerformed counter unchanged for a failed file.
                Leave(exceptionFileInfo.FullFilename, false);
            });
        }


        #endregion

    } // class GateSndSvk


}
