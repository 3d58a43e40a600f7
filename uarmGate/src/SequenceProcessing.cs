/*
 * Base for gates that take one file at a time and keep the panel status (GcsStatus) in step with
 * each file. A file's life runs through Enter, which increments the incoming counter and marks the
 * gate busy. It then goes either to Leave, which counts the file as sent or bad, or to Back, which
 * undoes the increment after a failed send. Each of these raises OnUpdateStatus and then clears
 * names in the shared ProcessingFileInfo, which must be assigned before any of them runs. Both
 * ProcessError overloads log the thread's history report; the file-level one also moves the file
 * to errors, deletes its copies and ends with Leave.
 */
using obveza.Logs;
using obveza.Transport;
using obveza.Ufebs;
using System;
using System.IO;
using uarm.Cfg;
using uarm.Common.UI;
using uarm.Gate;

namespace uarm.Gate
{
    public abstract class SequenceProcessing : GateBase
    {
        public ASequenceProcessingFileInfo ProcessingFileInfo { get; set; }

        public bool IsSuccess { get; set; }

        protected FileStream StreamInput = null;

        protected SequenceProcessing(UarmCfg.GatePrm gate_parameters,
            string gate_name,
            IInputGateChannel input_channel,
            IOutputGateChannel output_channel,
            ReportChannel report_channel)
            : base(gate_parameters,
                  gate_name,
                  input_channel,
                  output_channel,
                  report_channel)
        {
            // Built from the configured SendCountCycle, cast to an unsigned count.
            _cycleCounter = new Common.Tools.DownCounter((uint)GatePrm.SvkParameters.SendCountCycle);
        }



        protected void PrintLogWithProcessingFile_Sequence(LogMsgTypes msgtype, string format, params object[] args)
        {
            // Unlike the file info's own logger, passes the format and arguments on unformatted;
            // it dereferences ProcessingFileInfo, so calling it before that property is set throws
            // NullReferenceException.
            ObvezaLog.PrintFileName(msgtype, GateName, ProcessingFileInfo.ProcessingFile, format, args);
        }

        public void ValidateStream(Stream input_stream)
        {
            // When IsValidate is false the stream is left untouched and nothing is logged.
            if (IsValidate)
            {
                Common.Tools.uarmVal.ValidateStream(input_stream, false);
                PrintLogWithProcessingFile_Sequence(LogMsgTypes.Details, "{0}: Валидация проведена", ProcessingFileInfo.ProcessingFile);
            }
        }

        public override void Enter(string filename)
        {
            LastProcess = "Process";

            // Stored before logging because this log line and the later Leave or Back messages
            // read ProcessingFile.
            ProcessingFileInfo.ProcessingFile = filename;

            PrintLogWithProcessingFile_Sequence(LogMsgTypes.Information, "Начало обработки файла {0}", ProcessingFileInfo.ProcessingFile);

            GcsStatus.Inc++;
            GcsStatus.Idle = false;

            OnUpdateStatus(UpdateStatusReasons.Enter);
        }

        protected override void Leave(string fullFilename, bool processedStatus)
        {
            // Counters change only when a moved file exists, so a file that never reached that
            // stage leaves Out and Bad unchanged; the status filename and idle flag are still
            // updated.
            if (ProcessingFileInfo.MoveFilename != null)
            {
                GcsStatus.Processed = processedStatus;

                if (GcsStatus.Processed)
                    ++GcsStatus.Out;
                else
                    ++GcsStatus.Bad;

                PrintLogWithProcessingFile_Sequence(LogMsgTypes.Information, "Завершение обработки файла {0}", ProcessingFileInfo.ProcessingFile);
            }

            GcsStatus.Filename = fullFilename;
            GcsStatus.Idle = true;

            OnUpdateStatus(UpdateStatusReasons.Leave);

            // Cleared last because the log line above still reads ProcessingFile.
            ProcessingFileInfo.SetNullToFilenames();
        }

        public override void Back(string filename, string msg)
        {
            // Mirrors the guard in Leave: the increment from Enter is taken back only when a moved
            // file exists.
            if (ProcessingFileInfo.MoveFilename != null)
                --GcsStatus.Inc;

            GcsStatus.Filename = filename;
            GcsStatus.Idle = true;
            GcsStatus.LastError = msg;

            OnUpdateStatus(UpdateStatusReasons.Leave);

            PrintLogWithProcessingFile_Sequence(LogMsgTypes.Information, "Завершение обработки файла {0}", ProcessingFileInfo.ProcessingFile);

            LastProcess = "Idle";

            // Clears Filename but keeps ProcessingFile, so the log name of the returned file stays
            // in place.
            ProcessingFileInfo.SetNullToFilenamesWithBackStatus();
        }

        protected override void ProcessError(Exception error)
        {
            new Common.Tools.HistoryLevel("Регистрация ошибки обработки").DoAction(history =>
            {
                PrintLogWithProcessingFile_Sequence(LogMsgTypes.Error, "{0}: {1}", ProcessingFileInfo.Filename, error.ToString());

                //получение истории ошибки
                history.record("Запись отчета об ошибке в протокол");
                var errorReports = Common.Tools.HistoryLevel.report(ProcessingFileInfo.Id);
                foreach (var report in errorReports)
                {
                    // Rows recorded on the failing thread are logged as Information, and rows from
                    // other threads only as Details.
                    LogMsgTypes reportRowType = report.ThreadId == ProcessingFileInfo.Id ? LogMsgTypes.Information : LogMsgTypes.Details;
                    printLog(reportRowType, report.ToString());
                }

                // This overload only records the error; it moves no file and does not call Leave.
                GcsStatus.Error = true;
                GcsStatus.LastError = error.Message;
                IsSuccess = false;
            });
        }

        protected override void ProcessError(ExceptionFileInfo exceptionFileInfo)
        {
            new Common.Tools.HistoryLevel("Регистрация ошибки обработки сообщения", exceptionFileInfo).DoAction(history =>
            {
                PrintLogWithProcessingFile_Sequence(LogMsgTypes.Error, "{0}: {1}", ProcessingFileInfo.Filename, exceptionFileInfo.Exception.ToString());

                //получение истории ошибки
                history.record("Запись отчета об ошибке в протокол");
                var errorReports = Common.Tools.HistoryLevel.report(exceptionFileInfo.Id);
                foreach (var report in errorReports)
                {
                    LogMsgTypes reportRowType = report.ThreadId == exceptionFileInfo.Id ? LogMsgTypes.Information : LogMsgTypes.Details;
                    printLog(reportRowType, report.ToString());
                }

                GcsStatus.Error = true;
                GcsStatus.LastError = exceptionFileInfo.Exception.Message;
                IsSuccess = false;

                // File cleanup runs only when a file name is known; the status update through
                // Leave below runs either way.
                if (!string.IsNullOrEmpty(ProcessingFileInfo.Filename))
                {
                    //перемещение сообщения в забракованные
                    history.record("Перемещение сообщения в забракованные");
                    // Copies FullFilename, so it must come before the deletes below.
                    ProcessingFileInfo.CopyToError();

                    history.record("Удаление сообщения из входного ресурса");
                    InputChannel.Input.Delete(exceptionFileInfo.Item);

                    //удаление файла сообщения из каталога входящих
                    if (!((InputChannel.Input is SourceItem) || string.IsNullOrEmpty(ProcessingFileInfo.FullFilename)))
                    {
                        history.record("Удаление файла " + ProcessingFileInfo.FullFilename);
                        ProcessingFileInfo.DeleteExistFile(ProcessingFileInfo.FullFilename);

                        //удаление TMP-файла сообщения
                        string filenameInTmp = System.IO.Path.Combine(tmpDir, ProcessingFileInfo.Filename);
                        history.record("Удаление файла " + filenameInTmp);
                        ProcessingFileInfo.DeleteExistFile(filenameInTmp);
                    }

                    if (GatePrm.pointInterface.MakeErrMsg)
                    {
                        history.record("Формирование файла с сообщением об ошибке");
                        MakeErrorFile(exceptionFileInfo);
                    }                     

                    if (GatePrm.NotificationParameters.bSendOnError)
                    {
                        history.record("Отправка сообщения об ошибке на e-mail");
                        sendErrorMessageOnEmail($"{GateName}. Ошибка обработки.", exceptionFileInfo.MakeErrorString());
                    }
                }

                history.record("Изменение состояний и счетчиков на панели шлюза");
                // Passing false makes Leave count the file as bad, but only if a moved file name
                // was set.
                Leave(ProcessingFileInfo.Filename, false);
            });
        }
    }
}
