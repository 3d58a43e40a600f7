/*
 * Runs the receive direction of a gate: items are taken from the central bank connection's input
 * channel, written to a local file, processed, and copied to the client connection's output
 * channel. processingThread calls processMessage in a loop until Terminate is set. Each
 * processMessage call fetches one item, passes it to processItem, and deletes it from the input
 * only when processItem returns true. processItem wraps processItemFile, which writes and opens
 * the file, branches on the INFO format marker and copies the result out. The shared
 * PauseBeforeNext flag lets any of these steps ask for one wait at the end of the current cycle.
 */
using System;
using System.IO;
using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Common.UI;
using uarm.Gate.Helpers;
using uarm.Gate.Properties;
using obveza.Logs;
using obveza.Sign;
using obveza.Tools;
using obveza.Transport;
using obveza.Transport.FileInteraction;


namespace uarm.Gate.SAX
{
    /// <summary>
    /// Gate for shifrator GateRcv
    /// </summary>
	public class GateRcv : SequenceProcessing
    {
        /// <summary>
        /// Пауза перед следующий циклом
        /// </summary>
        private bool PauseBeforeNext;

        /// <summary>
        /// Sets the flag that processMessage checks after each item; every call in this class uses
        /// the default true, and processMessage clears the flag once its wait is done.
        /// </summary>
        private void setPauseBeforeNext(bool pause=true)
        {
            PauseBeforeNext = pause;
        }

        #region Processing files service

        /// <summary>
        /// Bound to the input channel in the constructor; processItemFile calls makeDataFile on it
        /// for each item and then copies its FullFilename and Filename into ProcessingFileInfo.
        /// </summary>
        private readonly SourceItemFileProducer ReceivedDataFileProducer;

        #endregion Processing files service

        /// <summary>
        /// Конструктор класса GateRcv.
        /// </summary>
        /// <param name="gate_parameters">Параметры шлюза.</param>
        /// <param name="cbr_connection">Связь с Банком России.</param>
        /// <param name="client_connection">Связь с клиентом.</param>
		public GateRcv(UarmCfg.GatePrm gate_parameters, 
                        CentralBankGateConnection cbr_connection, 
                        ClientGateConnection client_connection)
			: base(gate_parameters, gate_parameters?.Name+"-rcv", cbr_connection.InputChannel, client_connection.OutputChannel, client_connection.ReportChannel)
		{
            // The producer and the file info object are created once and reused for every received
            // item, so their fields always describe the item currently being handled.
            ReceivedDataFileProducer = new SourceItemFileProducer(InputChannel);
            ProcessingFileInfo = new GateRcvProcessingFileInfo(this, null);
		}

		/// <summary>
		/// Starts from a success status and returns whether it is still success after the settings
		/// step below, so the result is false only if something inside that step records another
		/// error code.
		/// </summary>
		public override bool initialize()
		{
			LastError.set(GateError.Code.SUCCESS, "???");

			DisplayName = GatePrm.Name + "-прием";

		    new HistoryLevel("Инициализация обработчика сообщений "+DisplayName).DoAction(history =>
		    {
                printLog(LogMsgTypes.msgEvent, "Инициализация. Проверка параметров запуска");
                IsValidate = GatePrm.inputCheck.validateCOI;
                DoCheckSign = GatePrm.inputCheck.checkSignCOI;
                OutputChannel.Overwrite = GatePrm.pointInterface.RcvOverwrite;

                printLog(LogMsgTypes.msgEvent, "Валидация: {0}, проверка КА/ЗК: {1}, перезапись: {2}",
                    IsValidate, DoCheckSign, OutputChannel.Overwrite);

                // Both lists are reset first, so values from an earlier initialize call do not
                // survive when the setting is now empty.
                MustZKOIDs = null;
                MustKAOIDs = null;

                // Each OID list is split on semicolons, so "x;y" gives two entries; an empty or
                // missing setting leaves the list null.
                if (!string.IsNullOrEmpty(GatePrm.signatura.KACheckOIDs))
                    MustKAOIDs = GatePrm.signatura.KACheckOIDs.Split(";".ToCharArray());
                if (!string.IsNullOrEmpty(GatePrm.signatura.ZKCheckOIDs))
                    MustZKOIDs = GatePrm.signatura.ZKCheckOIDs.Split(";".ToCharArray());

                // The temporary folder is a subfolder, named from the gate name, under the common
                // temporary directory, and it is created here if it does not exist yet.
                string fdrname = MakeFolderName(GateName);
                tmpDir = Path.Combine(UarmCfg.Directories.Common.Tmp, fdrname);

                if (!Directory.Exists(tmpDir))
                    Directory.CreateDirectory(tmpDir);

                printLog(LogMsgTypes.msgEvent, "Каталог временных файлов: {0}", tmpDir);

                // Подключаем журналирование - для входного потока
                InputChannel.writeToLog(GateName);

                // Подключаем журналирование - для выходного потока
                OutputChannel.writeToLog(GateName);

                printLog(LogMsgTypes.msgEvent, "Режим формирования ЗК: {0}", GetZKMethod(GatePrm.signatura.ZKMethodCheck));
                CheckModeZK = GatePrm.inputCheck.checkModeCOI;
                printLog(LogMsgTypes.msgEvent, "Проверять вариант защиты: {0}", CheckModeZK);
            });

		    return LastError.ErrorCode == GateError.Code.SUCCESS;
		}

        /// <summary>
        /// Runs on the worker thread: it clears the stop flag on the status panel, then calls
        /// processMessage repeatedly; because the loop is do-while, one cycle runs even if
        /// Terminate is already set on entry.
        /// </summary>
        protected override void processingThread()
        {
            new HistoryLevel("Обработчик сообщений "+DisplayName).DoAction(history =>
            {
                printLog(LogMsgTypes.msgEvent, "Запуск.");
                GcsStatus.Stop = false;
                OnUpdateStatus(UpdateStatusReasons.StatusBarGfx);

                try
                {
                    do
                    {
                        processMessage();
                    } while (!Terminate);
                }
                catch (Exception e)
                {
                    // An exception leaving processMessage ends the loop for good; it is passed to
                    // PerformTerminatingException and its full text is then shown to the user.
                    PerformTerminatingException(e);
                    
                    Alert.Show(GateName, e.ToString());
                }
                finally
                {
                    printLog(LogMsgTypes.msgEvent, "Поток чтения завершён");
                }
            });
        }

        /// <summary>
        /// Обработка очередного полученного сообщения.
        /// </summary>
        private void processMessage()
        {
            // One cycle fetches at most one item, processes it, deletes it from the input on
            // success, and then waits once if any step asked for a pause.
            new HistoryLevel("Получение и обработка сообщения", ProcessingFileInfo).DoAction(cycle_history =>
            {
                SourceItem item = null;

                try
                {
                    cycle_history.record("Получение сообщения");
                    GetMessageDataResult get_message_result;
                    // Outcomes: an item whose data was read is processed; an item without read
                    // data is kept and a pause is requested; no item together with NoNextMessage
                    // requests a pause; no item otherwise lets the next cycle start at once.
                    item = InputChannel.Input.GetNextItem(out get_message_result);

                    if (item != null)
                    {
                        if (get_message_result.DataRead)
                        {
                            // The item is removed from the input only when processItem returns
                            // true; otherwise it is left on the input.
                            if (processItem(item, get_message_result))
                            {
                                cycle_history.record("Удаление сообщения со входа обработчика (Id - " + item.Id + ")");

                                InputChannel.Input.Delete(item);
                            }
                        }
                        else
                            setPauseBeforeNext();
                    }
                    else
                    {
                        if (get_message_result.NoNextMessage)
                            setPauseBeforeNext();
                    }

                    // With StopSendOnError on, each failed copy in processItemFile takes one step
                    // off _cycleCounter and each successful copy reinitialises it; once the
                    // counter is over, this exception is thrown inside the try and so reaches the
                    // general handler below like any other cycle error.
                    if (GatePrm.SvkParameters.StopSendOnError && _cycleCounter.isOver())
                    {
                        throw new GalvafenException("Останов по истечению попыток отправки");
                    }

                    if (PauseBeforeNext)
                    {
                        // The flag is cleared before waiting, so one request gives exactly one
                        // pause.
                        PauseBeforeNext = false;
                        printLog(LogMsgTypes.msgInformation, Resources.pauseMessage);
                        cycle_history.record(Resources.pauseMessage);
                        waitForNextCycle();
                    }
                }
                catch (System.Threading.ThreadAbortException e)
                {
                    // ResetAbort cancels the pending abort, so the thread keeps running and the
                    // do-while in processingThread decides by Terminate whether to continue.
                    ProcessError(e);
                    System.Threading.Thread.ResetAbort();
                }
                catch (Exception e)
                {
                    (item as obveza.Transport.Amqp.AmqpReceivedItem)?.Dispose();

                    // For other errors an AMQP item is disposed of first; then the error is
                    // reported and the thread sleeps one second, so an error that recurs every
                    // cycle repeats at most about once per second.
                    ProcessError(e);

                    System.Threading.Thread.Sleep(1000);
                } 
            });
        }

        /// <summary>
        /// Обработка принятого сообщения.
        /// </summary>
        /// <param name="item">Обрабатываемое сообщение-источник.</param>
        /// <param name="get_message_result">Для получения статистики - приходящей вместе с полученным сообщением источником.</param>
        /// <returns></returns>
        private bool processItem(SourceItem item, GetMessageDataResult get_message_result)
        {
            // A true result means "delete from input"; a missing payload is logged and returns
            // true, so the item is dropped rather than left on the input.
            if (item.Data == null)
            {
                ObvezaLog.Print(LogMsgTypes.msgError, InputChannel.Name, string.Format(Resources.SourceItem_Data_Unavailable, item.Id));
                return true;
            }

            // Starts at true and is set to false for an empty payload, for a file that was not
            // processed, and for the three exception types caught below; each of these leaves the
            // item on the input.
            var deleteItem = true;

            new HistoryLevel("Обработка принятого сообщения", ProcessingFileInfo).DoAction(history =>
            {
                history.record("Запись в протокол характеристик принятого сообщения");

                ObvezaLog.PrintArgs(LogMsgTypes.msgInformation, InputChannel.Name, 
                    "Принято: Id {0}. Размер {1}. Время {2}. Скорость {3}.",
                    item.Id, item.Data.Length, get_message_result.TimeOfOperation, 
                    Connection.CalculateSpeed(item.Data.Length, get_message_result.TimeOfOperation));

                // An empty payload returns before the try, so it is neither processed nor cleared
                // by the finally, and the item stays on the input.
                if (item.Data.Length == 0)
                {
                    deleteItem = false;
                    return;
                }

                try
                {
                    history.record("Обработка сообщения");

                    bool isProcessed = processItemFile(item);

                    // When processItemFile reports failure, a buffered receiver is told to perform
                    // the item again; with any other receiver the item is simply kept.
                    if (!isProcessed)
                    {
                        (InputChannel.Input as IBufferedMessageReceiver)?.performAgain();
                        deleteItem = false;
                    }
                }
                catch (GalvafenException exc)
                {
                    // For GalvafenException the inner exception is reported, not the wrapper.
                    ProcessError(new ExceptionFileInfo(item, exc.InnerException, ProcessingFileInfo));
                    deleteItem = false;
                }
                catch (SignatureProxyException exc)
                {
                    // Signature and processing errors are reported with the exception itself; any
                    // other exception type is not caught here and goes on to the general handler
                    // in processMessage.
                    ProcessError(new ExceptionFileInfo(item, exc, ProcessingFileInfo));
                    deleteItem = false;
                }
                catch (ProcessingException exc)
                {
                    ProcessError(new ExceptionFileInfo(item, exc, ProcessingFileInfo));
                    deleteItem = false;
                }
                finally
                {
                    // The payload is released for every outcome of the try, so the item no longer
                    // holds the data after this method.
                    item.Data = null;
                }
            });

            return deleteItem;
        }

        /// <summary>
        /// Обработка файла принятого сообщения - если был получен информационный пакет по блокированному каналу будет пропущен.
        /// </summary>
        /// <param name="item">Обрабатываемое сообщение-источник.</param>
        /// <returns>Результат успешной обработки</returns>
        public bool processItemFile(SourceItem item)
        {
            // Stays false unless the whole path below completes: file opened, processed, copied to
            // the output, and Leave called. It remains false when the file cannot be opened, when
            // Terminate is set after processing, and when the copy fails.
            bool isItemFileProcessed = false;

            new HistoryLevel("Обработка файла принятого сообщения", ProcessingFileInfo).DoAction(history =>
            {
                {
                    history.record("Создание файла с данными принятого сообщения");
                    ReceivedDataFileProducer.makeDataFile(item);
                    ProcessingFileInfo.FullFilename = ReceivedDataFileProducer.FullFilename;
                    ProcessingFileInfo.Filename = ReceivedDataFileProducer.Filename;

                    history.record("Попытка открыть файл принятого сообщения (" + ProcessingFileInfo.FullFilename + ")");

                    // A failed open logs LastError and asks for a pause; Enter is not called in
                    // that case.
                    if ((ProcessingFileInfo.StreamInput = ProcessingFileInfo.TryOpenFile(LastError)) == null)
                    {
                        printLog(LogMsgTypes.msgError, LastError.ErrorText);
                        setPauseBeforeNext();
                    }
                    else
                    {
                        history.record("Изменение счетчиков и состояний на панели шлюза перед обработкой файла " + ProcessingFileInfo.Filename + ")");
                        // Enter marks the file on the gate panel before processing; the matching
                        // Leave is reached only on the success path further down.
                        Enter(ProcessingFileInfo.Filename);

                        history.record("Начало обработки файла " + ProcessingFileInfo.Filename);

                        // The using disposes of the input stream before the copy and delete steps
                        // below run.
                        using (ProcessingFileInfo.StreamInput)
                        {
                            // Format "INFO" skips UFEBS processing: MoveFilename is pointed at the
                            // received file itself and FlagInfo is set, so the file is also passed
                            // to CopyToInfo below. Any other format, including null, goes through
                            // ProcessUfebs.
                            if (item.Format == "INFO")
                            {
                                ProcessingFileInfo.MoveFilename = ProcessingFileInfo.FullFilename;
                                printLog(LogMsgTypes.msgEvent, "ЭС с маркером формата INFO.");
                                FlagInfo = true;
                            }
                            else
                            {
                                FlagInfo = false;
                                ProcessingFileInfo.ProcessUfebs(ProcessingFileInfo.FullFilename);
                            }
                        }

                        // When a stop is requested during processing, the file is neither copied
                        // nor deleted and the method returns false.
                        if (Terminate)
                        {
                            printLog(LogMsgTypes.msgInformation, "Остановка цикла. Могут остаться необработанные сообщения в " + InputChannel.Input.UriSource);
                        }
                        else
                        {
                            if (FlagInfo)
                            {
                                history.record("Передача принятого информационного сообщения в АС клиента");
                                ProcessingFileInfo.CopyToInfo();
                                // MoveFilename is cleared after CopyToInfo, so CopyToOut below
                                // runs with it null.
                                ProcessingFileInfo.MoveFilename = null;
                            }

                            history.record("Передача принятого сообщения в АС клиента");
                            // A successful copy reinitialises the failure counter; a failed copy
                            // asks for a pause, spends one counter step when StopSendOnError is
                            // on, and returns false so the item stays on the input.
                            if (ProcessingFileInfo.CopyToOut())
                            {
                                _cycleCounter.reinit();
                            }
                            else
                            {
                                setPauseBeforeNext();
                                if (GatePrm.SvkParameters.StopSendOnError)
                                    _cycleCounter.minusOneStep();
                                return;
                            }

                            // Удаляем файл принятого сообщения - если это не ожидание папки
                            if (!(InputChannel.Input is obveza.Transport.FileInteraction.FileReceiver))
                            {
                                history.record("Удаление файла " + ProcessingFileInfo.FullFilename);
                                ProcessingFileInfo.DeleteExistFile(ProcessingFileInfo.FullFilename);
                            }

                            // Only this path sets IsSuccess, passes it to Leave and reports the
                            // item as processed.
                            IsSuccess = true;
                            history.record("Изменение счетчиков и состояний на панели шлюза после обработки файла " + ProcessingFileInfo.Filename + ")");
                            Leave(ProcessingFileInfo.Filename, IsSuccess);

                            isItemFileProcessed = true;
                        } // !Terminate
                    }
                }
            });

            return isItemFileProcessed;
        }
	}
}
