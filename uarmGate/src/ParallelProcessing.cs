/*
 * Gate base for processing batches of items in parallel. Derived gates implement ProcessList, and
 * _parallelOptions gives their work the cancellation token and the parallelism limit. Enter, Leave
 * and Back maintain the counters and push them to GcsStatus with a status event. done stops the
 * work and clears the staging folder, and restart rebuilds the token source and options before it
 * starts a new thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;
using uarm.Cfg;
using obveza.Transport;
using obveza.Transport.FileInteraction;
using obveza.Logs;

namespace uarm.Gate
{
  public abstract class ParallelProcessing: GateBase
  {
    protected CancellationTokenSource _cancellationTokenSource;
    protected ParallelOptions _parallelOptions;
    /// <summary>
    /// gcsStatusInc grows in Enter and shrinks in Back and done; gcsStatusOut and gcsStatusErr grow
    /// in Leave, depending on the processed status.
    /// </summary>
    int gcsStatusInc = 0;
    int gcsStatusOut = 0;
    int gcsStatusErr = 0;
    private readonly int _degreeOfParallelism;
    protected int _numberOfFilesInProcessing = 0;
    protected readonly ConcurrentQueue<ExceptionFileInfo> ExceptionFiles = new ConcurrentQueue<ExceptionFileInfo>();

    protected abstract bool ProcessList(List<SourceItem> items);

    protected ParallelProcessing(UarmCfg.GatePrm gate_parameters, String gate_name,
      IInputGateChannel input_channel, IOutputGateChannel output_channel, ReportChannel report_channel) :
      base(gate_parameters, gate_name, input_channel, output_channel, report_channel)
    {
      _cancellationTokenSource = new CancellationTokenSource();
      
      // If parsing fails, 1 is used, as UarmCfg does for an unset value, since ParallelOptions
      // rejects 0 with ArgumentOutOfRangeException. A value of -1 means unlimited.
      if (!int.TryParse(UarmCfg.MaxDegreeOfParallelism, out _degreeOfParallelism))
        _degreeOfParallelism = 1;
      _parallelOptions = new ParallelOptions
      {
        CancellationToken = _cancellationTokenSource.Token,
        MaxDegreeOfParallelism = _degreeOfParallelism
      };
    }

    public override void done()
    {
      if (GateHandlerThread == null)
      {
        return;
      }
      Terminate = true;
      _cancellationTokenSource.Cancel();
      // Ждем выполнения отмены задач
      Task.Delay(1000).GetAwaiter().GetResult();
      // For example, with the counter at 10 and 3 files still in processing, it drops to 7, so
      // files cut off by the stop are not counted as entered.
      if (_numberOfFilesInProcessing > 0)
      {
        gcsStatusInc -= _numberOfFilesInProcessing;
        _numberOfFilesInProcessing = 0;
      }
      // For the queue and HTTP inputs, IncomeFolder is a temp staging folder made by the channel,
      // and its leftover files are removed here; a failed delete only pauses 500 ms before the
      // next file.
      if (InputChannel.InterfaceType != InterfaceType.Folder)
        {
          var fls = Directory.GetFiles(InputChannel.IncomeFolder);
          if (fls.Length > 0)
          {
            foreach (var fl in fls)
            {
              try
            { 
                File.Delete(fl);
            }
            catch (Exception)
            {//неудаленные файлы остануться до рестарта компонента, а скорее всего до рестарта всего комплекса
                Task.Delay(500).GetAwaiter().GetResult();
            }
            }
          }
        }
      AbortThread();
    }

    public override int restart() {
      // A live thread means the gate is already running, so restart does nothing;
      // GateHandlerThread must already be set.
      if (GateHandlerThread.IsAlive) return 0;

      LastProcess = "Перезапуск обработчика";
      printLog(LogMsgTypes.Info, LastProcess);
      Terminate = false;
      // A cancelled token source cannot be reset, so a fresh source and fresh options are built
      // before the new thread starts.
      _cancellationTokenSource = new CancellationTokenSource();
      _parallelOptions = new ParallelOptions
      {
        CancellationToken = _cancellationTokenSource.Token,
        MaxDegreeOfParallelism = _degreeOfParallelism
      };
      GateHandlerThread = new Thread(processingThread);
      GateHandlerThread.Name = GateName;
      GateHandlerThread.Start();

      return 0;
    }

    public void Validate(Stream input_stream, string processingFilename)
    {
      if (IsValidate)
      {
        Common.Tools.uarmVal.ValidateStream(input_stream, false);
        printLog(LogMsgTypes.Success, "{0}: Валидация проведена", processingFilename);
      }
    }

    public override void Enter(string filename)
    {
      LastProcess = "Process";
      printLog(LogMsgTypes.Info, "Начало обработки файла {0}", filename);
      Interlocked.Increment(ref gcsStatusInc);
      GcsStatus.Inc = gcsStatusInc;
      GcsStatus.Idle = false;
      OnUpdateStatus(UpdateStatusReasons.Enter);
    }

    override protected void Leave(string fullFilename, bool processedStatus)
    {
      string filename = Path.GetFileName(fullFilename);
      // Path.GetFileName(null) returns null, so a null path skips the counters and the log line
      // but still marks the status idle and raises the Leave update.
      if (fullFilename != null)
      {
        GcsStatus.Processed = processedStatus;
        if (GcsStatus.Processed)
        {
          Interlocked.Increment(ref gcsStatusOut);
          GcsStatus.Out = gcsStatusOut;
        }
        else
        {
          Interlocked.Increment(ref gcsStatusErr);
          GcsStatus.Bad = gcsStatusErr;
        }
        printLog(LogMsgTypes.Info, "Завершение обработки файла {0}", filename);
      }
      GcsStatus.Filename = filename;
      GcsStatus.Idle = true;
      OnUpdateStatus(UpdateStatusReasons.Leave, filename);
    }

    public override void Back(string filename, string msg)
    {
      // Undoes an Enter: the incoming counter drops by one, the error text is stored, and the gate
      // is reported idle.
      if (filename != null)
      {
        Interlocked.Decrement(ref gcsStatusInc);
        GcsStatus.Inc = gcsStatusInc;
      }
      GcsStatus.Filename = Path.GetFileName(filename);
      GcsStatus.Idle = true;
      GcsStatus.LastError = msg;
      OnUpdateStatus(UpdateStatusReasons.Leave, filename);
      printLog(LogMsgTypes.Info, "Завершение обработки файла {0}", filename);
      LastProcess = "Idle";
    }
  }
}
