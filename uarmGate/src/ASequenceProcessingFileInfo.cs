/*
 * Holds the per-file state of a sequence gate: the file being processed, the moved copy to send
 * on, and an input stream. Copying to the info, error and output destinations takes every target
 * from the owning SequenceProcessing's report and output channels. The gate's Leave and Back call
 * the two reset methods on its ProcessingFileInfo to clear the names again. CopyToOut hands the
 * moved file to the output sender and, when the send fails, calls the gate's Back so its counters
 * are restored.
 */
using uarm.Cfg;
using System.Threading;
using obveza.Logs;
using obveza.Transport;
using uarm.Common.Tools;

namespace uarm.Gate
{
    public abstract class ASequenceProcessingFileInfo : AProcessingFileInfo
    {
        protected SequenceProcessing _gate;

        /// <summary>
        /// Keyed by the calling thread, so SequenceProcessing.ProcessError can pick out the history
        /// rows recorded on this thread and log them at Information level, with other rows at
        /// Details.
        /// </summary>
        public override string Id => Thread.CurrentThread.ManagedThreadId.ToString();

        public override string ProcessingInfoId => Filename;

        public string MoveFilename { get; set; }

        public string ProcessingFile { get; set; }

        public System.IO.FileStream StreamInput { get; set; }


        protected ASequenceProcessingFileInfo(SequenceProcessing gate, string fullFilename)
            : base(gate.GateName, fullFilename)
        {
            _gate = gate;
        }

        /// <summary>
        /// Formats the message here with string.Format before logging, so callers pass a composite
        /// format and its arguments; the log line is tagged with ProcessingFile rather than
        /// Filename.
        /// </summary>
        protected override void PrintLogWithProcessingFile(LogMsgTypes logMsgType, string format, params object[] args)
        {
            ObvezaLog.PrintFileName(logMsgType, GateName, ProcessingFile, string.Format(format, args));
        }

        /// <summary> Учистка переменных возникающих периодически.</summary>
        public void SetNullToFilenames()
        {
            // Called from the gate's Leave after a file is finished; Filename is kept, so
            // ProcessingInfoId still returns it.
            FullFilename = MoveFilename = ProcessingFile = null;
        }

        /// <summary> Учистка переменных на точку шлюза.</summary>
        public void SetNullToFilenamesWithBackStatus()
        {
            // Called from the gate's Back; unlike SetNullToFilenames it clears Filename but keeps
            // ProcessingFile.
            FullFilename = MoveFilename = Filename = null;
        }

        public virtual void ProcessUfebs(string filename)
        {
        }

        public override bool CopyToInfo()
        {
            // With no moved file there is nothing to report, and the call counts as a success.
            if (string.IsNullOrEmpty(MoveFilename))
                return true;
            return CopyFile(InfoMsgFormat, _gate.ReportChannel.sendInfo, InfoStorageType, _gate.ReportChannel.InfoDestination, MoveFilename);
        }

        public override void CopyToError()
        {
            // Copies the received file (FullFilename), not the moved one, so it must run before
            // that file is deleted.
            CopyFile(ErrorMsgFormat, _gate.ReportChannel.sendError, ErrorStorageType, _gate.ReportChannel.ErrorsDestination, FullFilename);
        }

        /// <summary>
        /// Копировальщик файла в ресурс обработчика исходящих файлов.
        /// </summary>
        /// <returns>true, если файл был скопирован в исходящий каталог, иначе false.</returns>
        public bool CopyToOut()
        {
            // Stays true if MoveFilename is empty, because the action then returns before any
            // send; otherwise it takes the send result at the end of the action.
            var isCopiedToOut = true;

            new HistoryLevel($"Передача файла {MoveFilename} в ресурс обработчика для исходящих сообщений", this)
                .DoAction(history =>
                {
                    if (string.IsNullOrEmpty(MoveFilename))
                        return;

                    history.record("Заполнение полей транспортного контейнера");
                    var outcomingMessage = _gate.MakeItemForOut(MoveFilename);

                    // Only a file sender has a subfolder; it is set before Put so the message
                    // lands in OutSubDir.
                    if (_gate.OutputChannel.Output is obveza.Transport.FileInteraction.FileSender sender)
                        sender.SubFolder = OutSubDir;

                    history.record("Помещение сообщения в ресурс для исходящих сообщений обработчика");
                    var resultOfSending = _gate.OutputChannel.Output.Put(outcomingMessage);
                    if (resultOfSending.Processed)
                    {
                        history.record("Запись в протокол результатов обработки сообщения");
                        if (!string.IsNullOrEmpty(resultOfSending?.Msg))
                            PrintLogWithProcessingFile(LogMsgTypes.Warning, resultOfSending.Msg);
                        else
                        {                            
                            PrintLogWithProcessingFile(LogMsgTypes.Information, "{0}: Файл помещен в выходной ресурс ({1})." + resultOfSending.getIdLogString(), Filename, _gate.OutputChannel.Output.UriSource);
                            var statistics = resultOfSending.getStatistics();
                            if (statistics != null)
                                PrintLogWithProcessingFile(LogMsgTypes.Details, "{0}: {1}", Filename, statistics);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(resultOfSending?.Msg))
                            PrintLogWithProcessingFile(LogMsgTypes.Error, resultOfSending.Msg);

                        // смена счетчиков
                        history.record("Восстановление счетчиков в случае неудачной передачи сообщения");
                        // Undoes the gate's Enter bookkeeping: Back may decrement the incoming
                        // counter, records the error text and marks the gate idle.
                        _gate.Back(MoveFilename, resultOfSending.Msg);
                    }

                    history.record($"Удаление файла {MoveFilename} после обработки");
                    // Runs after both branches, whether or not the put succeeded.
                    DeleteExistFile(MoveFilename);                    

                    #region Rollbacks
                    isCopiedToOut = resultOfSending.Processed;
                    #endregion                    
                });

            return isCopiedToOut;
        }
    }
}
