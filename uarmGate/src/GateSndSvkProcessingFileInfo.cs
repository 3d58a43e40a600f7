/*
 * Sends a file, unchanged, to the GateSndSvk gate's output resource and reports whether the put
 * succeeded. CopyToOut builds the outgoing item from FullFilename and routes it to OutSubDir when
 * the output is a FileSender. On success it logs and deletes the source file; on failure it calls
 * _gate.Back and returns false.
 */
using System;
using System.IO;
using obveza.Transport.FileInteraction;
using uarm.Common.Tools;
using obveza.Transport;
using obveza.Logs;
using uarm.Common;
using HL = uarm.Common.Tools.HistoryLevel;

namespace uarm.Gate
{
    /// <summary>
    /// Класс обработки свойств файла при выгрузки на СВК
    /// </summary>
    public class GateSndSvkProcessingFileInfo : AParallelProcessingInfo
    {
        public GateSndSvkProcessingFileInfo(SAX.GateSndSvk gate)
            : base(gate, gate.GateName, null)
        {
        }

        public bool CopyToOut()
        {
            // Starts true, so an empty FullFilename returns true without sending anything.
            bool copyToOutResult = true;
            new HL("Передача файла " + FullFilename + " в ресурс обработчика для исходящих сообщений").DoAction(
                delegate(HL history)
                {
                    if (String.IsNullOrEmpty(FullFilename)) return;
                    history.record("Заполнение полей транспортного контейнера");
                    AOutcomingMessage item = _gate.MakeItemForOut(FullFilename);

                    // Определяется подкаталог в каталоге обработки исходящих сообщений
                    FileSender fs = _gate.OutputChannel.Output as FileSender;
                    if (fs != null)
                        fs.SubFolder = OutSubDir;

                    history.record("Помещение сообщения в ресурс для исходящих сообщений обработчика");
                    ASendResult sendRes = _gate.OutputChannel.Output.Put(item);
                    if (sendRes.Processed)
                    {
                        history.record("Запись в протокол результатов обработки сообщения");
                        if (!String.IsNullOrEmpty(sendRes?.Msg))
                            PrintLogWithProcessingFile(LogMsgTypes.Warning,
                                 sendRes.Msg);
                        else
                        {
                            PrintLogWithProcessingFile(LogMsgTypes.Details, "{0}: Файл помещен в выходной ресурс ({1})." +
                                sendRes.getIdLogString(),
                                  Filename, Path.Combine(_gate.OutputChannel.Output.UriSource,OutSubDir));
                            var statistics = sendRes.getStatistics();
                            if (statistics != null)
                                PrintLogWithProcessingFile(LogMsgTypes.Trace, statistics);
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(sendRes?.Msg)) PrintLogWithProcessingFile(LogMsgTypes.Error, sendRes.Msg);
                        history.record("Восстановление счетчиков в случае неудачной передачи сообщения");
                        _gate.Back(FullFilename, sendRes.Msg);
                        copyToOutResult = sendRes.Processed;
                        return;
                    }
                    history.record("Удаление файла " + FullFilename + " после обработки");
                    // The source is deleted after every successful put, whatever the input
                    // interface type.
                    DeleteExistFile(FullFilename);
                    copyToOutResult = sendRes.Processed;
                }
            );
            return copyToOutResult;
        }
    }
}
