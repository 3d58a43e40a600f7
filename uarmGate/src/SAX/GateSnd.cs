/*
 * Handles the outgoing side of a gate: it takes received messages from an input channel, processes
 * each one, writes the result to the output channel, and removes the source item from the input.
 * It works in one of two modes. For buffered channels, each cycle browses a batch and runs it
 * through Parallel.ForEach. For the threaded filesystem channel, items are read one at a time,
 * saved to the income folder, and handled in background tasks that a semaphore throttles. Both
 * paths meet in HandleReceivedItem, and any failure goes to ProcessError. The Enter/Leave calls
 * and a shared in-progress counter keep the panel figures in step.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using obveza.Tools;
using obveza.Logs;
using static obveza.Sign.ObvezaSign;
using obveza.Transport;
using uarm.Common.Tools;
using uarm.Cfg;
using uarm.Gate.Properties;
using static uarm.Gate.Helpers.Connection;

namespace uarm.Gate.SAX
{
	/// <summary>
	/// Шлюз транспортировщика (обработчик файлов ЭС) в части Исходящих.
	/// </summary>
	public class GateSnd : ParallelProcessing
    {
        /// <summary>
        /// Companion gate whose Status.NotPerformed counter Leave increments; it may be null, and
        /// then nothing is counted.
        /// </summary>
        private readonly GateSndSvk _sendSvkGate;
        /// <summary>
        /// Caps how many background tasks run HandleReceivedItem at once in the threaded mode; it
        /// is created with the same initial and maximum count.
        /// </summary>
        private readonly SemaphoreSlim _handleReceivedItemSemaphore;

        /// <summary>
        /// Background tasks started by StartMessageProcessing, oldest first; they are pruned from
        /// the head as they finish and all awaited when the processing thread ends.
        /// </summary>
        private readonly ConcurrentQueue<Task> _handleReceivedItemTaskCollection =
            new ConcurrentQueue<Task>();
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <remarks>
        /// Здесь производятся 
        /// - перенастройка параметров и 
        /// - инициализация внутренних переменных.
        /// </remarks>
        public GateSnd(
            GateSndSvk sendSvkGate, UarmCfg.GatePrm gate_parameters,
            ClientGateConnection client_connection, PreparedMessagesFolder snd_folder) :
            base(gate_parameters, gate_parameters?.Name + "-perform",
            client_connection.InputChannel, snd_folder, client_connection.ReportChannel)
        {
            _sendSvkGate = sendSvkGate;
            // A non-positive degree means unlimited in ParallelOptions, so it maps to
            // int.MaxValue; for example, 4 gives 4 slots and -1 gives int.MaxValue.
            var maxNumberOfSimultaneouslyProcessedFiles = _parallelOptions.MaxDegreeOfParallelism > 0
                ? _parallelOptions.MaxDegreeOfParallelism : int.MaxValue;
            _handleReceivedItemSemaphore =
                new SemaphoreSlim(
                    maxNumberOfSimultaneouslyProcessedFiles,
                    maxNumberOfSimultaneouslyProcessedFiles);
        }

        /// <summary>
        /// Учёт завершения обработки файла.
        /// </summary>
        protected override void Leave(string fullFilename, bool processedStatus)
        {
            // Only a successful finish with a known file name is counted; ProcessError calls Leave
            // with false, so error exits never increment this counter.
            if (fullFilename != null && processedStatus)
                _sendSvkGate?.Status.NotPerformed.inc();
            base.Leave(fullFilename, processedStatus);
        }

        /// <summary>
        /// Инициализация перед стартом.
        /// </summary>
        /// <returns>True - инициализация завершилась успешно.</returns>
        /// <remarks>
        /// Здесь выполняется подготовка перед запуском.
        /// </remarks>
        public override bool initialize()
        {
            string strErr;

            // Resets the error state, because the result below depends only on whether any later
            // check overwrote this code.
            LastError.set(GateError.Code.NoErrors, @"???");
            DisplayName = GatePrm.Name + "-обработка";
            new HistoryLevel(@"Инициализация обработчика сообщений " + DisplayName).DoAction(history =>
            {
            printLog(LogMsgTypes.Info, @"Инициализация. Проверка параметров запуска");
            history.record("Проверка параметров обработчика");
            IsValidate = GatePrm.inputCheck.validateCli;
            DoCheckSign = GatePrm.inputCheck.checkSignCli;

            OutputChannel.Overwrite = GatePrm.pointInterface.OutOverwrite;
            printLog(LogMsgTypes.Info, @"Валидация: {0}, проверка КА/ЗК: {1}, перезапись: {2}",
                IsValidate,
                DoCheckSign,
                OutputChannel.Overwrite);

            // Cleared before parsing so that a repeated initialize with empty settings does not
            // keep the OID lists from a previous run.
            MustZKOIDs = null;
            MustKAOIDs = null;
            // The settings hold semicolon-separated OIDs; for example "a;b" becomes ["a","b"].
            if (!string.IsNullOrEmpty(
                GatePrm.signatura.KASignOIDs))
                MustKAOIDs = GatePrm.signatura.KASignOIDs.Split(@";".ToCharArray());
            if (!string.IsNullOrEmpty(
                GatePrm.signatura.ZKSignOIDs))
                MustZKOIDs = GatePrm.signatura.ZKSignOIDs.Split(@";".ToCharArray());

            CheckModeZK = GatePrm.inputCheck.checkModeCli;

            printLog(LogMsgTypes.Info, @"Проверять вариант защиты: {0}",
                CheckModeZK);

            printLog(LogMsgTypes.Info, @"Режим формирования ЗК: {0}",
                GetZKMethod(GatePrm.signatura.ZKMethodSign));

            history.record("Подготовка подкаталога для временных файлов");
            // Per-gate temporary folder under the common Tmp directory; it is created if missing
            // and left as is if it already exists.
            string folderName = MakeFolderName(GateName);
            tmpDir = Path.Combine(UarmCfg.Directories.Common.Tmp, folderName);
            if (!Directory.Exists(tmpDir))
                Directory.CreateDirectory(tmpDir);

            printLog(LogMsgTypes.Info, @"Каталог временных файлов: {0}",
                tmpDir);

            InputChannel.writeToLog(GateName);
            OutputChannel.writeToLog(GateName);

            history.record("Проверка настроек служебного конверта");
            // The envelope checks do not stop early: each missing field logs and sets CommonError,
            // so every problem is printed, and the last one set stays in LastError.
            if (string.IsNullOrEmpty(GatePrm.envelope.From))
            {
                strErr = @"СК. Не указан адрес отправителя (From).";
                printLog(LogMsgTypes.Error, strErr);
                LastError.set(GateError.Code.CommonError, strErr);
            }

            if (string.IsNullOrEmpty(GatePrm.envelope.To))
            {
                strErr = @"СК. Не указан адрес получателя (To).";
                printLog(LogMsgTypes.Error, strErr);
                LastError.set(GateError.Code.CommonError, strErr);
            }

            if (string.IsNullOrEmpty(GatePrm.envelope.MessageType))
            {
                strErr = @"СК. Не указан тип сообщений (MessageType).";
                printLog(LogMsgTypes.Error, strErr);
                LastError.set(GateError.Code.CommonError, strErr);
            }

            // Priority is required only when PriorityFixed is set.
            if (GatePrm.envelope.PriorityFixed && string.IsNullOrEmpty(
                GatePrm.envelope.Priority))
            {
                strErr = @"СК: Не указан приоритет сообщений (Priority).";
                printLog(LogMsgTypes.Error, strErr);
                LastError.set(GateError.Code.CommonError, strErr);
            }

            // When encryption is on, a CryptOID must be configured and findCert must not return 0
            // for it; otherwise the initialization fails.
            if (GatePrm.envelope.UseCrypt)
            {
                history.record("Настройка шифрования");
                var oid = GatePrm.signatura.CryptOID;
                if (string.IsNullOrEmpty(oid))
                {
                    LastError.set(GateError.Code.NoCryptCert, @"???");
                    printLog(LogMsgTypes.Error, LastError.ErrorText);
                }
                else
                {
                        history.record("Проверка наличия сертификата шифрования");
                    if (Sign.findCert(oid) == 0)
                    {
                        strErr = @"Шифрование. Сертификат не найден. OID: " + oid;
                        printLog(LogMsgTypes.Error, strErr);
                        LastError.set(GateError.Code.CommonError, strErr);
                    }
                }
                }
            });
            // True only if no check above replaced the NoErrors code set at the start.
            return LastError.ErrorCode == GateError.Code.NoErrors;
        }

        /// <summary>
        /// Поток обработки сообщений.
        /// </summary>
        protected override void processingThread()
        {
            new HistoryLevel(@"Обработчик сообщений " + DisplayName).DoAction(
                history =>
                {
                    printLog(LogMsgTypes.Info, @"Запуск.");
                    // Clears the stop flag on the status panel each time the thread starts.
                    GcsStatus.Stop = false;
                    try
                    {
                        do
                        {
                            new HistoryLevel("Цикл обработки сообщений").DoAction(cycle_history =>
                            {
                                // Two modes: buffered channels are browsed and processed as a
                                // batch, while the AMQP channel (FilesystemThreaded), which has no
                                // browse, streams items one by one through StartMessageProcessing.
                                if (InputChannel.InterfaceType !=
                                    InterfaceType.FilesystemThreaded)
                                {
                                cycle_history.record("Получение списка сообщений");
                                    // browse is reached only through IBufferedMessageReceiver; if
                                    // the input does not implement it, the list is null and the
                                    // cycle just pauses.
                                    var item_list = (InputChannel.Input as IBufferedMessageReceiver)?.browse();
                                    // A null or empty list counts as unsuccessful, so the loop
                                    // pauses instead of spinning on an empty source.
                                    var processedSuccessfully = item_list?.Count > 0;
                                    if (processedSuccessfully)
                                    {
                                    cycle_history.record("Обработка списка сообщений");
                                        processedSuccessfully = ProcessList(item_list);
                                    }

                                    // Also reached when ProcessList reports any failed item or a
                                    // cancelled loop, so the next batch waits one cycle.
                                    if (!processedSuccessfully)
                                    {
                                    cycle_history.record("Пауза перед следующей порцией сообщений");
                                        waitForNextCycle();
                                    }
                                }
                                else
                                {
                                    // Blocks this thread synchronously; StartMessageProcessing
                                    // returns only once Terminate is set or cancellation is
                                    // requested.
                                    StartMessageProcessing(cycle_history).ConfigureAwait(false).GetAwaiter().GetResult();
                                }
                            });
                        } while (!Terminate);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is the normal stop path and is logged as information, not
                        // as an error.
                        ObvezaLog.Print(LogMsgTypes.Info, @"Остановка обработчика " + GateName, @"Обработчик " + GateName + " остановлен");
                    }
                    catch (Exception ex)
                    {
                        PerformTerminatingException(ex);
                        Alert.Show(GateName, ex.ToString());
                    }
                    finally
                    {
                        // Runs on every exit path, so the thread does not report completion while
                        // background item tasks are still running.
                        WaitHandleReceivedItem();

                        printLog(LogMsgTypes.Info, @"Поток чтения завершён");
                    }
                });
        }

        private void WaitHandleReceivedItem()
        {
            try
            {
                // Waits on a snapshot of the queue; the tasks catch their own processing errors,
                // so what reaches the catch here is mostly unexpected.
                Task.WhenAll(_handleReceivedItemTaskCollection.ToArray()).ConfigureAwait(false).GetAwaiter()
                    .GetResult();
            }
            catch (Exception ex)
            {
                PerformTerminatingException(ex);
                Alert.Show(GateName, ex.ToString());
            }
        }

        /// <summary>
        /// Read loop for the threaded channel. Each non-empty item is written to a file and handed
        /// to a background task. When nothing is read, finished tasks are pruned and the loop waits
        /// one cycle. It repeats until termination or cancellation.
        /// </summary>
        private async Task StartMessageProcessing(HistoryLevel cycleHistory)
        {
            do
            {
                cycleHistory.record("Получение данных сообщения.");
                var  messageDataResult = await InputChannel.Input.GetNextItemAsync();
                var item = messageDataResult.SourceItem;
                // Short-circuits: when nothing was read, DeleteEmptyReceivedItem is not called;
                // otherwise null or zero-length items are deleted from the input and treated as
                // empty.
                var isReceivedItemEmpty = !messageDataResult.DataRead || DeleteEmptyReceivedItem(item, cycleHistory);
                if (!isReceivedItemEmpty)
                {
                    cycleHistory.record("Запись в протокол характеристик принятого блока данных");
                    var dataLength = item.Data.Length;
                    ObvezaLog.PrintArgs(
                        LogMsgTypes.Debug, InputChannel.Name, "Принято: ID {0}. Размер {1}. Время {2}. Скорость {3}.",
                        item.Id, dataLength.ToString(), messageDataResult.TimeOfOperation.ToString(),
                        CalculateSpeed(dataLength, messageDataResult.TimeOfOperation));

                    var fullFilename = GetProcessingFullFilename(cycleHistory, item);

                    cycleHistory.record(@"Запись принятого сообщения в файл " + fullFilename);
                    // The data is saved to disk before the task is queued, so the file exists when
                    // HandleReceivedItem opens it by its full name.
                    File.WriteAllBytes(fullFilename, item.Data);

                    var processingFileInfo = new GateSndProcessingFileInfo(this, fullFilename);
                    // Queued without awaiting; the semaphore wait happens inside the task, so
                    // reading continues while earlier items wait for a free slot.
                    _handleReceivedItemTaskCollection.Enqueue(HandleReceivedItemAsync(processingFileInfo, item, _cancellationTokenSource.Token));
                }
                else
                {
                    cycleHistory.record("Пауза перед следующим сообщением");
                    // Prunes finished tasks only during idle periods, which keeps the queue from
                    // growing while the source is empty.
                    RefreshReceivedItemTaskCollection();
                    await WaitForNextCycle(_cancellationTokenSource.Token);
                }
            } while (!Terminate && !_cancellationTokenSource.IsCancellationRequested);
        }

        /// <summary>
        /// Builds the path under the input channel's income folder. It uses the item's own file
        /// name when present; otherwise it uses the item Id plus a random name, for example Id 17
        /// gives "17_" followed by a random base name. Either result passes through MakeFolderName.
        /// </summary>
        private string GetProcessingFullFilename(HistoryLevel historyLevel, SourceItem item)

        {
            historyLevel.record(Resources.Filename_Creating);
            var filename = item.Filename;
            if (string.IsNullOrEmpty(filename))
            {
                var randomFileName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                filename = item.Id + @"_" + randomFileName;
            }

            filename = MakeFolderName(filename);
            ObvezaLog.Print(LogMsgTypes.Debug, InputChannel.Name, string.Format(Resources.Filename_Created, filename));

            historyLevel.record(Resources.FullFilename_Creating);
            var fullFilename = Path.Combine(InputChannel.IncomeFolder, filename);
            historyLevel.record(string.Format(Resources.FullFilenameCreated, InputChannel.IncomeFolder, filename));
            return fullFilename;
        }

        /// <summary>
        /// Removes finished tasks from the head of the queue only, stopping at the first one still
        /// running; for example, [done, running, done] loses only the first entry.
        /// </summary>
        private void RefreshReceivedItemTaskCollection()
        {
            while (true)
            {
                if (!_handleReceivedItemTaskCollection.TryPeek(out var task))
                {
                    break;
                }

                // A completed task has IsCompleted set whether it ran to completion, faulted, or
                // was cancelled.
                var isTaskInProgress = !task.IsCompleted && !task.IsCanceled && !task.IsFaulted;
                if (isTaskInProgress) return;

                _handleReceivedItemTaskCollection.TryDequeue(out var _);
            }
        }

        /// <summary>
        /// Runs one saved item under the semaphore. Errors from HandleReceivedItem go to
        /// ProcessError, and a cancellation before the work starts is only logged. The semaphore
        /// slot is always returned.
        /// </summary>
        private async Task HandleReceivedItemAsync(GateSndProcessingFileInfo processingFileInfo, SourceItem item, CancellationToken cancellationToken)
        {
            await _handleReceivedItemSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // Passing the token means a task cancelled before it starts throws
                // TaskCanceledException at this await; that exception is caught below and the item
                // is not processed.
                await Task.Factory.StartNew(() =>
                {
                    // Covers the case where cancellation arrives after scheduling but before the
                    // body runs.
                    if (cancellationToken.IsCancellationRequested) return;

                    if (Task.CurrentId.HasValue)
                    {
                        // The task Id becomes the processing Id, which ProcessError later uses to
                        // pick this item's history records.
                        processingFileInfo.Id = Task.CurrentId.Value.ToString();
                    }
                    try
                    {
                        new HistoryLevel("Обработка принятого сообщения", processingFileInfo).DoAction(handleItemHistory =>
                        {
                            HandleReceivedItem(item, handleItemHistory, processingFileInfo, cancellationToken);
                        });
                    }
                    catch (GalvafenException ex)
                    {
                        // An GalvafenException is a wrapper; its inner exception is what gets reported.
                        ProcessError(new ExceptionFileInfo(item, ex.InnerException, processingFileInfo));
                    }
                    catch (Exception ex)
                    {
                        ProcessError(new ExceptionFileInfo(item, ex, processingFileInfo));
                    }
                    finally
                    {
                        // Each finishing task also prunes completed entries from the head of the
                        // shared queue.
                        RefreshReceivedItemTaskCollection();
                    }
                }, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                // Only a cancellation before the body runs ends up here; the item and its saved
                // file are left untouched.
                ObvezaLog.Print(LogMsgTypes.Info, InputChannel.Name, @"Обработка файла " + processingFileInfo.Filename + @" прервана.");
            }
            finally
            {
                // Released in finally so a failed or cancelled item never holds a slot.
                _handleReceivedItemSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns true and deletes the item from the input when its data is null (logged as a
        /// warning) or zero-length; returns false for any data with at least one byte.
        /// </summary>
        private bool DeleteEmptyReceivedItem(SourceItem item, HistoryLevel historyLevel)
        {
            if (item.Data == null)
            {
                ObvezaLog.Print(LogMsgTypes.Warning, InputChannel.Name, string
                    .Format(Resources.SourceItem_Data_Unavailable,
                        item.Id));
                historyLevel.record(string
                    .Format(Resources.SourceItem_EmptyData_Remove, item.Id));
                InputChannel.Input.Delete(item);
                return true;
            }

            if (item.Data.Length > 0) return false;

            historyLevel.record(Resources.SourceItem_NullData_Remove);
            InputChannel.Input.Delete(item);
            return true;
        }

        /// <summary>
        /// Processes one browsed batch in parallel. It returns true only if the loop ran to the end
        /// and every item succeeded; a cancellation or any failed item yields false, which makes
        /// the caller pause.
        /// </summary>
        protected override bool ProcessList(List<SourceItem> items)
        {
            var isAllIterationSuccessful = true;
            var finished = false;
            // Each iteration takes the next element from this shared queue with TryDequeue instead
            // of using the loop variable i.
            var itemsToProcess = new ConcurrentQueue<SourceItem>(items);
            try
            {
                Parallel.ForEach(itemsToProcess, _parallelOptions, (i, loopState) =>
                {
                    // Items skipped after termination or cancellation do not count as failures
                    // here.
                    if (Terminate || _cancellationTokenSource.IsCancellationRequested) return;

                    itemsToProcess.TryDequeue(out var item);
                    if (!HandleSourceItem(item, _cancellationTokenSource.Token))
                    {
                        // This flag is only ever cleared from parallel threads, so concurrent
                        // writes cannot turn it back to true.
                        isAllIterationSuccessful = false;
                    }
                });
                finished = true;
            }
            catch (OperationCanceledException)
            { 
                ObvezaLog.Print(LogMsgTypes.Info, @"Остановка обработчика " + GateName, @"Обработчик " + GateName + " остановлен");
            }
            return finished && isAllIterationSuccessful;
        }

        /// <summary>
        /// Batch-mode wrapper for one item. It first fetches the item's data through GetItemData,
        /// which also supplies the result when it stops early. It then calls HandleReceivedItem,
        /// and turns any exception into a ProcessError call and a false result.
        /// </summary>
        private bool HandleSourceItem(SourceItem item, CancellationToken cancellationToken)
        {
            var isProcessed = true;
            var processingFileInfo = new GateSndProcessingFileInfo(this);
            try
            {
                new HistoryLevel("Обработка принятого сообщения", processingFileInfo).DoAction(history =>
                {
                    history.record("Получение данных сообщения");
                    if (!processingFileInfo.GetItemData(item, out isProcessed))
                        return;

                    isProcessed = HandleReceivedItem(item, history, processingFileInfo, cancellationToken);
                });
            }
            catch (GalvafenException evt)
            {
                ProcessError(new ExceptionFileInfo(item, evt.InnerException, processingFileInfo));
                isProcessed = false;
            }

            catch (Exception ex)
            {
                ProcessError(new ExceptionFileInfo(item, ex, processingFileInfo));
                isProcessed = false;
            }
            return isProcessed;
        }

        /// <summary>
        /// Common per-item work. It opens the file and registers it on the panel. Unless the item
        /// is marked INFO, it processes the content. It then writes the result to the output and
        /// deletes the source item. A stop request skips the output and deletion, so the item stays
        /// in the input for a later run.
        /// </summary>
        private bool HandleReceivedItem(SourceItem item, HistoryLevel history, GateSndProcessingFileInfo processingFileInfo,
            CancellationToken cancellationToken)
        {
            history.record($"Попытка открыть файл сообщения ({processingFileInfo.FullFilename})");
            using (var file = processingFileInfo.TryOpenFile(LastError))
            {
                // When the file cannot be opened, neither Enter nor the counter increment has
                // happened yet, so returning here needs no Leave.
                if (file == null)
                {
                    printLog(LogMsgTypes.Warning, LastError.ErrorText);
                    return false;
                }

                history.record($"Изменение счетчиков и состояний на панели шлюза перед обработкой файла {processingFileInfo.Filename}");
                // Enter and the increment are paired with a Leave and a decrement on both exits
                // below.
                Enter(processingFileInfo.Filename);
                Interlocked.Increment(ref _numberOfFilesInProcessing);

                history.record($"Начало обработки файла {processingFileInfo.Filename}");
                printLog(LogMsgTypes.Info, @"Имя входного файла: " +
                                           processingFileInfo.Filename);
                // Items with the INFO format marker are only logged and skip ProcessUfebs, but
                // they are still written to the output and deleted like processed items.
                if(item.Format == @"INFO")
                {
                    printLog(LogMsgTypes.Info, processingFileInfo.Filename +
                                               @": ЭС с маркером формата INFO.");
                }
                else if (!Terminate && !cancellationToken.IsCancellationRequested)
                {
                    processingFileInfo.ProcessUfebs(file);
                }
            }

            // Checked after the using block has closed the file. A stop here releases the panel
            // counters and returns false without deleting the input item.
            if (Terminate || cancellationToken.IsCancellationRequested)
            { 
                printLog(LogMsgTypes.Debug, @"Остановка цикла. Могут остаться необработанные сообщения в " +
                                           InputChannel.Input.UriSource);
                Leave(processingFileInfo.Filename, true);
                Interlocked.Decrement(ref _numberOfFilesInProcessing);
                return false;
            }

            history.record(@"Выгрузка сообщения, подготовленного к отправке в ЦОИ");
            // The output is written before the input item is deleted, so a failure in between
            // leaves the source in place rather than losing it.
            processingFileInfo.WriteToOut();

            history.record(@"Удаление элемента списка принятых сообщений");
            InputChannel.Input.Delete(item);

            history.record($"Изменение счетчиков и состояний на панели шлюза после обработки файла {processingFileInfo.Filename})");
            Leave(processingFileInfo.Filename, true);
            Interlocked.Decrement(ref _numberOfFilesInProcessing);
            return true;
        }

        /// <summary>
        /// Records a processing failure. It logs the exception, dumps the history records tied to
        /// the item's Id, and raises the panel error flag. When a file name is known, it moves the
        /// message to the rejected folder, removes it from the input, and may write an error file
        /// or send an e-mail. It always ends with Leave(..., false).
        /// </summary>
        protected override void ProcessError(ExceptionFileInfo exceptionFileInfo) 
        {   
            new HistoryLevel("Регистрация ошибки обработки сообщения", exceptionFileInfo).DoAction(history =>
            {
            printLog(LogMsgTypes.Error, @"{0}: {1}",
                exceptionFileInfo.Filename,
                exceptionFileInfo.Exception.ToString());

                history.record("Запись отчета об ошибке в протокол");
            var report = HistoryLevel.report(exceptionFileInfo.Id);
            foreach (var info in report)
            {
                // History entries from the failing item's own Id are printed at Info level; the
                // rest of the report goes to Debug.
                var threadOfThis = info.ThreadId == exceptionFileInfo.Id;
                var logType = threadOfThis ? LogMsgTypes.Info : LogMsgTypes.Debug;
                printLog(logType, info.ToString());
            }

            GcsStatus.Error = true;
            GcsStatus.LastError = exceptionFileInfo.Exception.Message;
            // Without a full file name there is nothing to copy or delete, so only the log, status
            // and Leave steps run.
            if (!string.IsNullOrEmpty(exceptionFileInfo.FullFilename))
            {
                    history.record("Перемещение сообщения в забракованные");
                    CopyToError(exceptionFileInfo);
                    history.record("Удаление сообщения из входного ресурса");
                    InputChannel.Input.Delete(exceptionFileInfo.Item);
                if (GatePrm.pointInterface.MakeErrMsg)
                {
                        history.record("Формирование файла с сообщением об ошибке");
                    MakeErrorFile(exceptionFileInfo);
                }
                if (GatePrm.NotificationParameters.bSendOnError)
                {
                        history.record("Отправка сообщения об ошибке на e-mail");
                    sendErrorMessageOnEmail(GateName +
                                            @". Ошибка обработки.",
                        exceptionFileInfo.MakeErrorString());
                }
            }
                history.record("Изменение состояний и счетчиков на панели шлюза");
            // Called with false, so the overridden Leave does not increment the companion gate's
            // NotPerformed counter.
            Leave(exceptionFileInfo.FullFilename, false);
            });
        }
    }
}
