/*
 * Base per-file record for gate processing. It holds the file's names and an Id for history
 * tracking, and it opens the input file exclusively, reporting each failure. It can also send a
 * processed file to an info or error destination through a supplied delegate and then delete the
 * local copy. Deletion and sending each run inside a HistoryLevel action tied to this record, so
 * their steps are recorded against its Id.
 */
using System;
using System.IO;
using obveza.Transport;
using obveza.Logs;
using System.Threading.Tasks;
using uarm.Common.Tools;
using obveza.Tools;


namespace uarm.Gate {
  public abstract class AProcessingFileInfo : IHistoryThreadInfo {
    protected const string InfoMsgFormat = "INFO";
    protected const string ErrorMsgFormat = "ERROR";
    protected const string InfoStorageType = "информационных";
    protected const string ErrorStorageType = "забракованных";

    public virtual string Id { get; set; }
    public virtual string ProcessingInfoId { get; set; }

    public string Filename { get; set; }
    public string FullFilename { get; set; }

    public string GateName { get; protected set; }
    public string OutSubDir { get; set; } = string.Empty;

    protected AProcessingFileInfo(string gateName, string fullFilename) {
      GateName = gateName;
      // With a null or empty path both names stay null; for a path like "in\a.xml", Filename
      // becomes "a.xml".
      if (!string.IsNullOrEmpty(fullFilename)) {
        FullFilename = fullFilename;
        Filename = Path.GetFileName(FullFilename);
      }
    }

    /// <summary>
    /// Every failure path sets gateError as an external error and returns null, so callers must
    /// check for null before using the stream.
    /// </summary>
    public FileStream TryOpenFile(GateError gateError) {
      if (!File.Exists(FullFilename)) {
        gateError.set("Файл не найден: " + FullFilename);
        return null;
      }

      if ((File.GetAttributes(FullFilename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
        //чтобы игнорировался, но не удалялся после рестарта
        gateError.set("Файл с атрибутом 'ReadOnly' игнорируется: " + FullFilename);
        return null;
      }
      try {
        // FileShare.None keeps other processes away from the file while it is held; a wait timeout
        // arrives as CannotOpenFileException.
        FileStream sFile = FileOperations.tryOpen(FullFilename, true, FileShare.None, 4);
        return sFile;
      }
      catch (FileNotFoundException) {
        gateError.set("Файл недоступен: " + FullFilename);
        return null;
      }
      catch (FileOperations.CannotOpenFileException) {
        gateError.set("Истек интервал ожидания открытия входного файла: " + FullFilename);
        return null;
      }
    }

    protected virtual void PrintLogWithProcessingFile(LogMsgTypes logMsgType, string format, params object[] args) { }

    /// <summary>
    /// Returns true only when the file existed and was deleted; a missing file gives false without
    /// an error.
    /// </summary>
    public bool DeleteExistFile(string filename) {
      bool isFileDeleted = false;

      var historyDeleteFile = new HistoryLevel($"Удаление файла {Path.GetFileName(filename)}", this);

      historyDeleteFile.DoAction(history => {
        history.record("Проверка существования файла");

        if (!File.Exists(filename))
          return;
        const int numberAttempts = 3;
        // Up to three attempts with a 500 ms pause after each failure; two failures followed by a
        // success return true after about a second, while a third failure rethrows out of the
        // history action.
        for (int i = 0; i < numberAttempts; i++) {
          history.record($"Попытка удаления файла №{i}");
          try {
            File.Delete(filename);
          }
          catch (Exception) {
            history.forget();
            if (i == numberAttempts - 1)
              throw;
            Task.Delay(500).GetAwaiter().GetResult();
            continue;
          }
          break;
        }
        isFileDeleted = true;
      });
      return isFileDeleted;
    }

    protected bool CopyFile(string msgFormat, SendItem sendItemMethod, string storage,
      string itemDestination, string fileToCopy) {
      bool isFiledCopied = false;

      var historyCopyFile = new HistoryLevel(
        $"Передача информационного сообщения из файла {fileToCopy} в выходной ресурс обработчика", this);
      historyCopyFile.DoAction(history => {
        history.record("Заполнение полей транспортного контейнера");

        // Id carries the path being sent, while Filename is this record's own name, which can
        // differ from fileToCopy.
        var newItem = new OutcomingMessage {
          DataInFile = true,
          Id = fileToCopy,
          Filename = Filename,
          Format = msgFormat
        };

        history.record($"Помещение сообщения в ресурс для вывода {storage} сообщений");

        var resultPut = sendItemMethod(newItem);
        ReportSendResult(resultPut, $"ресурс {storage}", itemDestination);
        history.record($"Удаление файла {fileToCopy} после обработки");

        // Deletion runs whatever the send result was, and the method's return value comes only
        // from resultPut.Processed.
        DeleteExistFile(fileToCopy);
        isFiledCopied = resultPut.Processed;
      });

      return isFiledCopied;
    }

    /// <summary>
    /// Defaults do nothing and report success; subclasses with access to a report channel override
    /// them.
    /// </summary>
    public virtual bool CopyToInfo() {
      return true;
    }

    public virtual void CopyToError() {
    }

    /// <summary>
    /// Prefers the sender's own message; otherwise it logs Filename, the destination label and the
    /// destination, with the send result's id text appended.
    /// </summary>
    protected void ReportSendResult(ASendResult send_result, string destination_name, string destination) {
      if (!string.IsNullOrEmpty(send_result.Msg)) {
        PrintLogWithProcessingFile(LogMsgTypes.Info, send_result.Msg);
      }
      else {
        PrintLogWithProcessingFile(LogMsgTypes.Info,
          "{0}: Файл помещен в {1} ({2})" + send_result.getIdLogString(),
          Filename, destination_name, destination);
      }
    }
  }
}
