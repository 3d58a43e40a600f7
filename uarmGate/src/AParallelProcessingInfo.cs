/*
 * Per-file state for a parallel gate. It pulls item data through a receiver bound to the gate's
 * input channel and records the resulting file names. It then hands the file to the gate's report
 * channel as info or error. Each instance gets a fresh guid-based Id.
 */
using System;
using System.IO;
using obveza.Transport;
using obveza.Logs;


namespace uarm.Gate
{
  public abstract class AParallelProcessingInfo : AProcessingFileInfo
  {
    protected MemoryStream Stream { get; set; } = new MemoryStream();

    protected readonly ParallelProcessing _gate;
    private readonly SourceItemDataReceiver DataReceiver;

    protected AParallelProcessingInfo(ParallelProcessing gate, string gateName, string fullFilename) : base(gateName, fullFilename)
    {
      _gate = gate;
      // The receiver is built here from the gate's InputChannel, so that channel must be assigned
      // before an instance is constructed.
      DataReceiver = new SourceItemDataReceiver(_gate.InputChannel, true);
      Id = GetGUIDID();
    }
    
    protected override void PrintLogWithProcessingFile(LogMsgTypes logMsgType, string format, params object[] args)
    {
      ObvezaLog.Print(logMsgType, GateName, string.Format(format, args));
    }

    public override bool CopyToInfo() {
      // With no file name there is nothing to send, so the call reports success.
      if (string.IsNullOrEmpty(FullFilename))
          return true;

      return CopyFile(InfoMsgFormat, new SendItem(_gate.ReportChannel.sendInfo), InfoStorageType, _gate.ReportChannel.InfoDestination, FullFilename);
    }

    public override void CopyToError()
    {
      CopyFile(ErrorMsgFormat, new SendItem(_gate.ReportChannel.sendError), ErrorStorageType, _gate.ReportChannel.ErrorsDestination, FullFilename);
    }

    public bool GetItemData(SourceItem item, out bool isProcessed)
    {
      // Filename and FullFilename are overwritten only when the receiver reports success;
      // otherwise they keep their earlier values.
      var result = DataReceiver.GetDataFile(item, out isProcessed);
      if (result)
      {
        Filename = DataReceiver.Filename;
        FullFilename = DataReceiver.FullFilename;
      }
      return result;
    }

    protected static string GetGUIDID()
    {
      var fileId = string.Concat("guid:", Guid.NewGuid().ToString("N"));
      return fileId;
    }
  }
}
